/*
 * Starts the host and drives it. After configuring and registering the scenes it loads Boot, then
 * loops, running one frame per pass at about 60 per second. Between frames it runs at most one
 * queued command, and only once any earlier wait has elapsed. A background thread feeds stdin
 * lines into a thread-safe queue, so reading never blocks frames.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: loads Boot, runs frames in real time and executes typed commands between frames.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            Scenes.Configure();
            Scenes.RegisterAll();
            SceneManager.LoadScene("Boot");

            var commands = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Enqueue(line);
                }
                // End of input queues quit, so a piped script ends the host after its last line.
                commands.Enqueue("quit");
            });
            // A background thread does not keep the process alive after Main returns.
            reader.IsBackground = true;
            reader.Start();

            var clock = Stopwatch.StartNew();
            double last = 0;
            // The first second lets Boot load the menu before typed commands run.
            double waitUntil = 1;
            while (true)
            {
                if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryDequeue(out var command))
                {
                    float wait = Commands.Execute(command, out bool quit);
                    if (quit)
                    {
                        EngineHost.Quit();
                        return 0;
                    }
                    // A wait delays only the next command; frames keep running meanwhile.
                    waitUntil = clock.Elapsed.TotalSeconds + wait;
                }
                double now = clock.Elapsed.TotalSeconds;
                EngineHost.Frame((float)(now - last));
                last = now;
                // Sleeps for the rest of a 1/60 s slot: a frame that took 5 ms sleeps 11 ms, and
                // an overlong frame gets no sleep.
                int sleep = (int)((last + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0)
                {
                    Thread.Sleep(sleep);
                }
            }
        }
    }
}

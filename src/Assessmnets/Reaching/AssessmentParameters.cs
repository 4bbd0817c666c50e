/*
 * Holds one sample of measures read from a float array and checks separately calculated values
 * against the stored ones. Every field starts at -1 until ReadData fills it. Each Compare method
 * tests one measure with CompareValue using _accuracy. It logs an error when the two values differ
 * by more than that, and a plain message when they agree.
 */
using UnityEngine;

namespace Assessmnets.Reaching
{
public class AssessmentParameters
{
	/// <summary>
	/// Not assigned anywhere in this class, so it keeps the default 0 and every Compare method
	/// passes only when the two values are exactly equal.
	/// </summary>
	private float _accuracy;
    
    public float simulinkCounter = -1;
    public float mqi = -1;
    public float ip = -1;
    public float optimal = -1;
    public float velocity = -1;
    public float rms = -1;
    public float smoothness = -1;
    public float support = -1;
    public float timeEx = -1;
    public float mqiMean = -1;
    public float ipMean = -1;
    public float optimalMean = -1;
    public float velocityMean = -1;
    public float rmsMean = -1;
    public float smoothnessMean = -1;
    public float supportMean = -1;
    public float timeExMean = -1;
    public float capturedTime = -1;

    /// <summary>
    /// Copies the array by fixed position: index 0 is the counter, 1 to 8 the current measures and
    /// 9 to 16 their means. The array therefore needs at least 17 entries or indexing throws.
    /// currentTime is stored as given, not read from the array.
    /// </summary>
    public void ReadData(float[] dataArray, float currentTime)
    {
		simulinkCounter = dataArray[0];
		mqi = dataArray[1];
		ip = dataArray[2];
		optimal = dataArray[3];
		velocity = dataArray[4];
		rms = dataArray[5];
		smoothness = dataArray[6];
		support = dataArray[7];
		timeEx = dataArray[8];
		mqiMean = dataArray[9];
		ipMean = dataArray[10];
		optimalMean = dataArray[11];
		velocityMean = dataArray[12];
		rmsMean = dataArray[13];
		smoothnessMean = dataArray[14];
		supportMean = dataArray[15];
		timeExMean = dataArray[16];
		capturedTime = currentTime;
    }
	
	public void CompareMQI(float value)
	{ if (!CompareValue(mqi, value, _accuracy))
    { Debug.LogError("MQI was too different orig: " + mqi + ", calc: " + value); }
    else
	{ Debug.Log("MQI is same."); }}
	
	public void CompareIP(float value)
	{ if (!CompareValue(ip, value, _accuracy))
    { Debug.LogError("IP was too different orig: " + ip + ", calc: " + value); }
    else
	{ Debug.Log("IP is same."); }}
	
	public void CompareOPTIMAL(float value)
	{ if (!CompareValue(optimal, value, _accuracy))
    { Debug.LogError("OPTIMAL was too different orig: " + optimal + ", calc: " + value); }
    else
	{ Debug.Log("OPTIMAL is same."); }}
	
	public void CompareVELOCITY(float value)
	{ if (!CompareValue(velocity, value, _accuracy))
    { Debug.LogError("VELOCITY was too different orig: " + velocity + ", calc: " + value); }
    else
	{ Debug.Log("VELOCITY is same."); }}
	
	public void CompareRMS(float value)
	{ if (!CompareValue(rms, value, _accuracy))
    { Debug.LogError("RMS was too different orig: " + rms + ", calc: " + value); }
    else
	{ Debug.Log("RMS is same."); }}
	
	public void CompareSMOOTH(float value)
	{ if (!CompareValue(smoothness, value, _accuracy))
    { Debug.LogError("SMOOTH was too different orig: " + smoothness + ", calc: " + value); }
    else
	{ Debug.Log("SMOOTH is same."); }}
	
	public void CompareSUPP(float value)
	{ if (!CompareValue(support, value, _accuracy))
    { Debug.LogError("SUPP was too different orig: " + support + ", calc: " + value); }
    else
	{ Debug.Log("SUPP is same."); }}
	
	public void CompareTIME(float value)
	{ if (!CompareValue(timeEx, value, _accuracy))
    { Debug.LogError("TIME was too different orig: " + timeEx + ", calc: " + value); }
    else
	{ Debug.Log("T_EX is same."); }}
	
    /// <summary>
    /// The bound is inclusive. With accuracy 0.1, values 1.0 and 1.05 differ by 0.05 and pass,
    /// while 1.0 and 1.2 differ by 0.2 and fail.
    /// </summary>
    public static bool CompareValue(float firstValue, float secondValue, float accuracy)
    { return Mathf.Abs(firstValue - secondValue) <= accuracy; }
}
}

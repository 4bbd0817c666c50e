namespace Main
{
    /// <summary>
    /// Plain record of an institution as the backend returns it.
    /// </summary>
    public class Institution
    {
        public string id;
        public string name;

        public Institution(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}

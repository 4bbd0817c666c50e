namespace Main
{
    /// <summary>
    /// Plain record of a clinician account, as the login and registration forms fill it.
    /// </summary>
    public class Clinician
    {
        public string id;
        public string name;
        public string surname;
        public string title;
        public string institution;
        public string username;
        public string password;

        public Clinician()
        {
        }

        public Clinician(string id, string name, string surname, string title, string institution, string username, string password)
        {
            this.id = id;
            this.name = name;
            this.surname = surname;
            this.title = title;
            this.institution = institution;
            this.username = username;
            this.password = password;
        }
    }
}

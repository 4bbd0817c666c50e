/*
 * Holds one patient record as the strings passed in, including date, height and arm, with nothing
 * parsed or checked.
 */
namespace Main
{
    public class Patient
    {
        public string id;
        public string name;
        public string surname;
        public string date;
        public string gender;
        public string height;
        public string injury;
        public string arm;
        public string notes;

        /// <summary>
        /// All nine parameters are strings in the order of the fields, so a swapped argument is not
        /// caught by the compiler.
        /// </summary>
        public Patient(string id, string name, string surname, string date, string gender, string height, string injury, string arm, string notes)
        {
            this.id = id;
            this.name = name;
            this.surname = surname;
            this.date = date;
            this.gender = gender;
            this.height = height;
            this.injury = injury;
            this.arm = arm;
            this.notes = notes;
        }
    }
}

namespace Main
{
    /// <summary>
    /// The selected patient as the screens read it. dateOfBirth keeps the stored date string.
    /// </summary>
    public class CurrentPatient
    {
        public string id;
        public string nameSurname;
        public string dateOfBirth;
        public string injury;
        public string arm;
        public string notes;

        public CurrentPatient(Patient patient)
        {
            id = patient.id;
            nameSurname = patient.name + " " + patient.surname;
            dateOfBirth = patient.date;
            injury = patient.injury;
            arm = patient.arm;
            notes = patient.notes;
        }
    }
}

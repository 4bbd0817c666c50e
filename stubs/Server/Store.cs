// Stand-in for the web backend's database and scripts: in-memory tables and the answer of each endpoint; see README.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Server
{
    public class InstitutionRow
    {
        public string id, name;
    }

    public class ClinicianRow
    {
        public string id, name, surname, title, institution, institution_id, username, password_hash;
    }

    public class PatientRow
    {
        public string id, institution_id, name, surname, date, gender, height, injury, arm, notes;
    }

    public class TherapySessionRow
    {
        public string patient_id, scenario, date_time, difficulty, time_played, score, device_mode;
    }

    public class AssessmentSessionRow
    {
        public string patient_id, clinician_id, assessment_id, date_time, result;
    }

    /// <summary>
    /// The tables as seed.json holds them. Answer gives the plain-text reply of one endpoint.
    /// </summary>
    public class Store
    {
        public List<InstitutionRow> institutions = new List<InstitutionRow>();
        public List<ClinicianRow> clinicians = new List<ClinicianRow>();
        public List<PatientRow> patients = new List<PatientRow>();
        public List<TherapySessionRow> therapy_sessions = new List<TherapySessionRow>();
        public List<AssessmentSessionRow> assessment_sessions = new List<AssessmentSessionRow>();

        public static string Hash(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant();
        }

        /// <summary>
        /// Returns null for an unknown endpoint.
        /// </summary>
        public string Answer(string endpoint, NameValueCollection form)
        {
            switch (endpoint)
            {
                case "authenticate_clinician":
                    return AuthenticateClinician(form);
                case "create_clinician":
                    return CreateClinician(form);
                case "get_institution":
                    return Missing(form, "institution_id") ?? GetInstitution(form["institution_id"]);
                case "list_patients":
                    return Missing(form, "institution_id", "device_id") ?? Rows(patients.Where(p => p.institution_id == form["institution_id"])
                        .Select(p => new[] { p.id, p.name, p.surname, p.date, p.gender, p.height, p.injury, p.arm, p.notes }));
                case "list_therapy_sessions":
                    return Missing(form, "patient_id") ?? Rows(therapy_sessions.Where(s => s.patient_id == form["patient_id"]).OrderBy(s => s.date_time, StringComparer.Ordinal)
                        .Select(s => new[] { s.scenario, s.date_time, s.difficulty, s.time_played, s.score, s.device_mode }));
                case "list_assessment_sessions":
                    return Missing(form, "patient_id") ?? Rows(assessment_sessions.Where(s => s.patient_id == form["patient_id"]).OrderBy(s => s.date_time, StringComparer.Ordinal)
                        .Select(s => new[] { s.assessment_id, s.date_time, s.result }));
                case "create_assessment_session":
                    return Missing(form, "patient_id", "clinician_id", "assessment_id", "date_time", "result") ?? CreateAssessmentSession(form);
                default:
                    return null;
            }
        }

        private static string Missing(NameValueCollection form, params string[] fields)
        {
            string field = fields.FirstOrDefault(f => string.IsNullOrEmpty(form[f]));
            return field == null ? null : "Error: " + field + " is required";
        }

        private static string Rows(IEnumerable<string[]> rows)
        {
            return string.Concat(rows.Select(r => string.Join("|", r) + "\t"));
        }

        private string AuthenticateClinician(NameValueCollection form)
        {
            if (string.IsNullOrEmpty(form["username"]) || string.IsNullOrEmpty(form["password"]))
            {
                return "Username and password are required";
            }
            ClinicianRow c = clinicians.FirstOrDefault(x => x.username == form["username"] && x.password_hash == Hash(form["password"]));
            if (c == null)
            {
                return "Invalid username or password";
            }
            string institutionName = institutions.FirstOrDefault(i => i.id == c.institution_id)?.name ?? c.institution;
            return string.Join("|", "0", c.id, c.name, c.surname, c.institution_id, institutionName);
        }

        private string CreateClinician(NameValueCollection form)
        {
            if (Missing(form, "username", "password", "institution_id") != null)
            {
                return "Username, password, and institution ID are required";
            }
            string missing = Missing(form, "name", "surname", "title", "institution");
            if (missing != null)
            {
                return missing;
            }
            if (clinicians.Any(c => c.username == form["username"]))
            {
                return "User already exists!";
            }
            int id = clinicians.Select(c => int.Parse(c.id)).DefaultIfEmpty(0).Max() + 1;
            clinicians.Add(new ClinicianRow
            {
                id = id.ToString(), name = form["name"], surname = form["surname"], title = form["title"], institution = form["institution"],
                institution_id = form["institution_id"], username = form["username"], password_hash = Hash(form["password"])
            });
            return "0";
        }

        private string GetInstitution(string id)
        {
            InstitutionRow i = institutions.FirstOrDefault(x => x.id == id);
            return i == null ? "Error: institution not found" : i.id + "|" + i.name;
        }

        private string CreateAssessmentSession(NameValueCollection form)
        {
            assessment_sessions.Add(new AssessmentSessionRow
            {
                patient_id = form["patient_id"], clinician_id = form["clinician_id"], assessment_id = form["assessment_id"],
                date_time = form["date_time"], result = form["result"]
            });
            return "0";
        }
    }
}

/*
 * Groups the report's titles, patient details with their labels, training info pairs and image
 * bytes as plain settable properties. Any property not filled stays null.
 */
using System.Collections.Generic;

/// <summary>
/// The texts and images of one PDF report: ReportGenerator fills it and PDF_Report lays it out.
/// </summary>
public class PatientReportModel
{
    public string MainTitle { get; set; }
    public string PatientInfoTitle { get; set; }
    public string TrainingInfoTitle { get; set; }
    public string OverviewTitle { get; set; }
    public string ReachingAssessmentTitle { get; set; }
    public string TremorAssessmentTitle { get; set; }

    public string InstitutionName { get; set; }
    public string InstitutionAddress { get; set; }
    public string InstitutionEmail { get; set; }

    public string PatientName { get; set; }
    public string BirthDate { get; set; }
    public string InjuryType { get; set; }
    public string AffectedArm { get; set; }
    /// <summary>
    /// Label texts shown beside the patient values above; each label pairs with the value of the
    /// same name.
    /// </summary>
    public string NameLabel { get; set; }
    public string BirthDateLabel { get; set; }
    public string InjuryTypeLabel { get; set; }
    public string AffectedArmLabel { get; set; }

    /// <summary>
    /// Ordered key and text pairs: a List keeps the order they were added in and allows repeated
    /// keys.
    /// </summary>
    public List<KeyValuePair<string, string>> TrainingAndReportInfo { get; set; }

    public byte[] GraphImageBytes { get; set; }
    /// <summary>
    /// Four numbered reaching images, each followed by its own description text.
    /// </summary>
    public byte[] ReachingGraphImage1 { get; set; }
    public string ReachingGraph1Description { get; set; }
    public byte[] ReachingGraphImage2 { get; set; }
    public string ReachingGraph2Description { get; set; }
    public byte[] ReachingGraphImage3 { get; set; }
    public string ReachingGraph3Description { get; set; }
    public byte[] ReachingGraphImage4 { get; set; }
    public string ReachingGraph4Description { get; set; }
    public byte[] TremorGraphImage { get; set; }

    /// <summary>
    /// Footer logo images, as raw bytes.
    /// </summary>
    public byte[] FooterBimeoLogoBytes { get; set; }
    public byte[] FooterEllevikLogoBytes { get; set; }
}

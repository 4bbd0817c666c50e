using System.Collections;
using System.Collections.Generic; // Required for Dictionary
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using TMPro;
using Control;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using System; // Required for Exception

namespace Main
{
    /// <summary>
    /// Builds the assessment card grid with two cards per column. It filters the cards by the
    /// localized name typed into the search field.
    /// </summary>
    public class AssessmentsList : MonoBehaviour
    {
        [SerializeField] private GameObject Assessment;
        [SerializeField] private GameObject AssessmentsColumn;
        [SerializeField] private GameObject verticalAsLayout;

        [Header("Search Components")]
        [SerializeField] private TMP_InputField searchField; // Make sure this is assigned in the Inspector!

        private List<GameObject> _column;
        private string[] allAssessmentsData; // To store the original, unfiltered list of assessment data
        private int _columnCounter = -1; // Initialize to -1 so the first column is index 0 after increment

        // Dictionary to store the mapping from Assessment ID to its LOCALIZED name for efficient searching.
        private Dictionary<string, string> assessmentIdToLocalizedName = new Dictionary<string, string>();


        void Start()
        {
            StartCoroutine(LoadAssessments());
        }


        /// <summary>
        /// Each entry has seven pipe-separated fields:
        /// ID|NAME|FLAG|UPDATE_TIME|USER_TIME|ADDSZ|CATEGORY. Only the first two are needed for
        /// search.
        /// </summary>
        IEnumerator LoadAssessments()
        {
            // Small delay to ensure TherapyProgramsList has finished processing
            yield return new WaitForSeconds(0.1f);

            // Hardcoded assessment list
            string[] assessments = { 
                "1|Assessment_Reaching|0|0|0|0|6",
                "3|Assessment_Tremor|0|0|0|0|1"
            }; 
            // Joining with tabs and splitting again returns the same entries as long as none
            // contains a tab. An entry with a tab would become two rows.
            string[] programRows = string.Join("\t", assessments).Split('\t');
            
            this.allAssessmentsData = programRows; // Store the original list
            
            // Populate the ID to Localized Name dictionary for efficient searching
            assessmentIdToLocalizedName.Clear(); // Clear existing entries if LoadAssessments is called multiple times
            // Localized names are resolved once here, using the locale active at load time, and
            // every later search matches against these stored names. If two entries share an id,
            // the last name wins.
            foreach (string entry in this.allAssessmentsData)
            {
                string[] program = entry.Split('|');
                if (program.Length > 1) // Ensure there's at least an ID and a tName
                {
                    string id = program[0];
                    string tName = program[1];
                    // Get the localized string for the 'tName'. This will use the currently selected locale.
                    string localizedName = LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", tName);
                    assessmentIdToLocalizedName[id] = localizedName; // Store the LOCALIZED name
                }
            }

            // Initially display all assessments
            DisplayAssessments(this.allAssessmentsData);

            if (searchField != null)
            {
                // Ensure only one listener is attached to avoid duplicates
                searchField.onValueChanged.RemoveAllListeners();
                // The listener ignores the value it is passed and rereads searchField.text inside
                // FilterAssessments.
                searchField.onValueChanged.AddListener((query) => FilterAssessments());
                
                // If search box is already pre-filled, apply initial filter.
                if (!string.IsNullOrEmpty(searchField.text))
                {
                    // Applies a pre-filled query so the first grid already matches the search box.
                    FilterAssessments();
                }
            }
            else
            {
                Debug.LogWarning("AssessmentsList: Search Input Field (TMP_InputField) is not assigned in the Inspector!");
            }
        }

        /// <summary>
        /// Case-insensitive substring match against the trimmed query. An empty query matches every
        /// named entry, so clearing the box restores the full list. Entries whose id has no stored
        /// name never appear while filtering.
        /// </summary>
        public void FilterAssessments()
        {
            if (allAssessmentsData == null || searchField == null || assessmentIdToLocalizedName == null)
            {
                Debug.LogWarning("AssessmentsList: Cannot perform search. Data or searchField is null.");
                return;
            }

            // The query and the names are both lowered with the same current-culture rules, so
            // they compare consistently.
            string query = searchField.text.ToLower().Trim();
            List<string> filteredList = new List<string>(); // Use a List to build dynamically, then convert to array.

            foreach (string entry in allAssessmentsData)
            {
                if (string.IsNullOrWhiteSpace(entry))
                {
                    continue; // Skip empty or whitespace-only entries immediately
                }

                string[] program = entry.Split('|');
                if (program.Length > 1) // Ensure there's at least an ID
                {
                    string id = program[0];
                    
                    // Get the LOCALIZED name from our dictionary for searching.
                    if (assessmentIdToLocalizedName.TryGetValue(id, out string localizedNameForSearch))
                    {
                        // Check if the localized name contains the search query (case-insensitive).
                        if (localizedNameForSearch.ToLower().Contains(query))
                        {
                            // If a match is found, add the ORIGINAL assessment string to the filtered list for display.
                            filteredList.Add(entry);
                        }
                    }
                }
            }

            DisplayAssessments(filteredList.ToArray()); // Display the newly filtered list
        }

        /// <summary>
        /// Rebuilds the grid from scratch. Destroy only takes effect at the end of the frame, so
        /// the old cards are still children of the layout while the new ones are added.
        /// </summary>
        private void DisplayAssessments(string[] assessmentsToShow)
        {
            // Clear existing UI elements
            if (verticalAsLayout != null)
            {
                foreach (Transform child in verticalAsLayout.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            _column = new List<GameObject>(); // Re-initialize the list for UI columns

            // Ensure _columnCounter is reset before instantiating new UI elements
            _columnCounter = -1;

            // Columns are opened by input index, not by the number of cards shown. For example,
            // items 0 and 1 share column 0 and items 2 and 3 share column 1, and a skipped blank
            // entry still uses up its index.
            for (int i = 0; i < assessmentsToShow.Length; i++)
            {
                // Handle empty or whitespace entries defensively
                if (string.IsNullOrWhiteSpace(assessmentsToShow[i]))
                {
                    Debug.LogWarning($"AssessmentsList: Skipping empty or whitespace assessment entry at index {i} during display.");
                    continue;
                }

                // Determine if a new column GameObject is needed for UI layout.
                if (i % 2 == 0) // Every two items, start a new column for display
                {
                    _columnCounter++; // Increment the counter for the new column
                    // Ensure AssessmentsColumn is not null before instantiating
                    if (AssessmentsColumn != null && verticalAsLayout != null)
                    {
                        _column.Add(Instantiate(AssessmentsColumn, verticalAsLayout.transform));
                    }
                    else
                    {
                        Debug.LogError("AssessmentsList: 'AssessmentsColumn' or 'verticalAsLayout' is not assigned in the Inspector. Cannot create UI columns.");
                        return; // Abort if essential components are missing
                    }
                }

                // Defensive check for _columnCounter and current column
                if (_columnCounter < 0 || _columnCounter >= _column.Count || _column[_columnCounter] == null)
                {
                    Debug.LogError($"AssessmentsList: Invalid column index ({_columnCounter}) or column is null when trying to instantiate card for item at index {i}.");
                    continue; // Skip this assessment if UI column issue
                }
                
                // Split the current assessment data string
                string[] details = assessmentsToShow[i].Split('|');
                int expectedFields = 7; // Expected format: ID|NAME|FLAG|UPDATE_TIME|USER_TIME|ADDSZ|CATEGORY
                AssessmentProgram program = null; // Initialize to null for safety

                try
                {
                    // Short entries are padded with empty strings instead of being rejected. For
                    // example, "5|Name" gets five empty fields. Fields beyond the seventh are
                    // ignored.
                    if (details.Length < expectedFields)
                    {
                        Debug.LogWarning($"AssessmentsList.DisplayAssessments: Malformed program data at index {i}. Expected {expectedFields} fields, but got {details.Length}. Attempting to process with default values for missing fields.");
                        // Create AssessmentProgram with defaults for missing fields to prevent errors
                        string id = details.Length > 0 ? details[0] : "";
                        string tName = details.Length > 1 ? details[1] : "";
                        string flag = details.Length > 2 ? details[2] : "";
                        string updateTime = details.Length > 3 ? details[3] : "";
                        string userTime = details.Length > 4 ? details[4] : "";
                        string addsz = details.Length > 5 ? details[5] : "";
                        string category = details.Length > 6 ? details[6] : "";
                        program = new AssessmentProgram(id, tName, flag, updateTime, userTime, addsz, category);
                    }
                    else
                    {
                        // Create a new AssessmentProgram object with all expected fields
                        program = new AssessmentProgram(details[0], details[1], details[2], details[3], details[4], details[5], details[6]);
                    }


                    // Ensure program object was successfully created/processed
                    if (program != null)
                    {
                        // Ensure the prefab for the individual assessment button is assigned
                        if (Assessment != null && _column[_columnCounter] != null) 
                        {
                            // Instantiate the individual assessment card
                            GameObject assessment = Instantiate(Assessment, _column[_columnCounter].transform);

                            // Get the AssessmentButton component
                            AssessmentButton assessmentButton = assessment.GetComponent<AssessmentButton>();

                            // Defensive null check for AssessmentButton component before SetData
                            if (assessmentButton != null)
                            {
                                assessmentButton.SetData(program); // THIS IS WHERE THE LOCALIZED STRING LOOKUP OCCURS
                            }
                            else
                            {
                                Debug.LogError($"AssessmentsList: 'Assessment' prefab is missing the 'AssessmentButton' component! Cannot set data for card at index {i}.");
                            }

                            // Set the button's click action to open the correct scene
                            SetButtonScene(assessment.GetComponent<Button>(), program);
                        }
                        else
                        {
                            Debug.LogError("AssessmentsList: 'Assessment' prefab or current column is null. Cannot instantiate card.");
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"AssessmentsList: Error processing or instantiating assessment card at index {i} for data \"{assessmentsToShow[i]}\". Exception: {e.Message}");
                    // If this item started a column that is still empty, destroy it to avoid empty columns
                    if (_column.Count > 0 && _columnCounter >= 0 && _columnCounter < _column.Count && _column[_columnCounter].transform.childCount == 0 && (i % 2 == 0)) 
                    {
                        Destroy(_column[_columnCounter]);
                        // The entry is removed from the list right away, because Destroy is
                        // deferred and the index would otherwise still reach the dying column.
                        _column.RemoveAt(_columnCounter); // Important: remove from list and decrement counter if falling back
                        _columnCounter--; // Decrement if we destroyed an empty column
                    }
                }
            }
        }

        // Method to set the onClick event of the individual assessment card's button
        private void SetButtonScene(Button button, AssessmentProgram program)
        {
            // Reaching is the fallback scene, so any unmapped id opens Reaching and logs a
            // warning.
            string sceneToOpen = SceneNames.Reaching;

            // Use a switch statement to map assessment IDs to specific scenes.
            switch (program.id)
            {
                case "1": // Reaching assessment
                    sceneToOpen = SceneNames.Reaching;
                    break;
                case "3": // Tremor assessment
                    sceneToOpen = SceneNames.Tremor;
                    break;
                default:
                    Debug.LogWarning($"AssessmentsList: No specific scene mapping found for assessment ID: {program.id} ('{program.tName}'). Defaulting to {SceneNames.Reaching} scene.");
                    break;
            }

            // Add a listener to the button's click event, calling OpenScene with the determined scene name.
            button.onClick.AddListener(() => OpenScene(sceneToOpen));
        }

        /// <summary>
        /// The menu camera is switched off before the assessment scene loads.
        /// LoadSceneMode.Additive keeps the menu scene loaded underneath.
        /// </summary>
        private void OpenScene(string SceneName)
        {
            Control.LocationPointer.menuController.EnableCamera(false);
            SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);
        }
    }
}

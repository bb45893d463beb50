using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class DataSummary
{
    public float Time { get; set; }
    public int Count { get; set; }
}

public class UIStatsManager : MonoBehaviour
{
    #region Variables
    // Object to hold prefab date information for graph
    [SerializeField]
    public List<GameObject> DateInfoPanels = new List<GameObject>();

    // List of all datapoints from the database
    private List<DataPoint> practicePointsList = new List<DataPoint>();
    private List<DataPoint> challengePointsList = new List<DataPoint>();
    private List<DataPoint> allPointsList = new List<DataPoint>();

    /*
        We don't spawn/kill enough things in this script to warrant
        using an object pool. 
    */
    // List of all spawned prefabs
    private readonly List<GameObject> objectList = new List<GameObject>();

    // I thought I was coding C meh.
    private readonly string[] months = new string[] { "ProfileStats_Jan",
                                                        "ProfileStats_Feb",
                                                        "ProfileStats_March",
                                                        "ProfileStats_April",
                                                        "ProfileStats_May",
                                                        "ProfileStats_June",
                                                        "ProfileStats_July",
                                                        "ProfileStats_Aug",
                                                        "ProfileStats_Sept",
                                                        "ProfileStats_Oct",
                                                        "ProfileStats_Nov",
                                                        "ProfileStats_Dec" };

    // Object that holds the Line Render that will display the graph
    public StatsGraph graph;

    // The Parent object of the date info prefabs (date graph).
    public Transform spawnParent;

    // The toggle boxes for the Practice vs Gamemodes vs Both
    public Toggle practiceToggle, challengeToggle, overallToggle;

    // The slider to switch between weekly overview (<= 0) and monthly overview (>= 1)
    public Slider _sliderStatsView;

    // All of the labels
    public Text[] practiceLabel, challengeLabels, overallLabels, YAxisLabels;

    public const int numWeeksToShow = 5;
    public const int numMonthsToDisplay = 8;

    #endregion

    #region Public functions

    /// <summary>
    /// Get the reports
    /// </summary>
    private void GetReports() {
        if (LoginManager.IsUserLoggedIn)
        {
            practicePointsList = DatabaseManager.GetReportForPractice().ToList();
            challengePointsList = DatabaseManager.GetReportForChallenge().ToList();
            allPointsList = DatabaseManager.GetReportForAll().ToList();

            SetActivityValues();
        }

        // Refresh the stats displayed on the panel
        OpenStats();
    }

    /// <summary>
    /// Get the activities' total time spent and sessions
    /// </summary>
    private void SetActivityValues()
    {
        var practiceActivityData = DatabaseManager.GetActivitiesReportForPractice();
        // Converts seconds to hours before the labels round them.
        practiceActivityData.Time /= 3600;
        SetToggleLabel(practiceActivityData, practiceLabel, true);

        var challengeActivityData = DatabaseManager.GetActivitiesReportForNonPractice();
        challengeActivityData.Time /= 3600;
        SetToggleLabel(challengeActivityData, challengeLabels, true);

        var overallActivityData = new DataSummary
        {
            Time = practiceActivityData.Time + challengeActivityData.Time,
            Count = practiceActivityData.Count + challengeActivityData.Count
        };
        SetToggleLabel(overallActivityData, overallLabels, true);
    }
    #endregion

    #region Private functions            
    /// <summary>
    /// Opens the stats panel
    /// </summary>
    public void ShowWindow(bool show)
    {
        if (show)
        {
            GetReports();
            GetComponent<ShowHideAnimationHelper>()?.Show(true);   
        }
        else
        {
            GetComponent<ShowHideAnimationHelper>()?.Show(false);
            
        }
    }

    /// <summary>
    /// Needs labels with at least two entries: count first, hours second. A null summary shows
    /// zeros.
    /// </summary>
    private void SetToggleLabel(DataSummary data, Text[] labels, bool wholeHours) {

        labels[0].text = "0";
        labels[1].text = "0";

        if (data == null)
            return;
        
        if (wholeHours)
        {
            labels[0].text = data.Count.ToString();
            labels[1].text = Mathf.RoundToInt(data.Time).ToString();
        }
        else
        {
            labels[0].text = Mathf.Max(0, data.Count).ToString();
            labels[1].text = Mathf.RoundToInt(Mathf.Max(0, data.Time / 3600)).ToString();
        }

    }

    /// <summary>
    /// Opens the stats from the last weeks or from the last months
    /// depending on the value of the slider.
    /// </summary>
    public void OpenStats()
    {
        KillsStuff();

        // Values between 0 and 1 draw nothing, and the old panels stay.
        if (_sliderStatsView.value <= 0)
        {
            SpawnWeeks();
        }
        else if (_sliderStatsView.value >= 1)
        {
            SpawnMonths();
        }
    }

    /// <summary>
    /// Disables all the the spawned objects and spawns the first week's 
    /// stats
    /// </summary>
    public void SpawnWeeks()
    {
        const int numberOfWeeks = numWeeksToShow;            // number of weeks to display

        var Weeks = new List<Vector2>();    

        DateTime currentDate = DateTime.Now;
        // Week 1 runs from this Monday to now, and each later index moves back seven days.
        DateTime subtractedDate = currentDate.StartOfWeek(DayOfWeek.Monday); // Start of the week

        // Kill all current children
        DateInfoPanels.ForEach(g=> g.SetActive(false));
        

        // Updates date graph prefab with correct date and counts
        // Also generates points for graph: Vector2(x = weeks, y = count)
        for (int i = 0; i < numberOfWeeks; ++i)
        {
            int count = GetCountOfActivitiesForPeriod(subtractedDate, currentDate);

            // If there are not enough prefabs, then spawn more
            if (DateInfoPanels.Count <= i)
            {
                var newPanel = Instantiate(DateInfoPanels[0]);
                newPanel.transform.parent = DateInfoPanels[0].transform.parent;
                newPanel.transform.position = DateInfoPanels[0].transform.position;
                newPanel.transform.localScale = DateInfoPanels[0].transform.localScale;
                DateInfoPanels.Add(newPanel);
            }

            // change text values
            // These strings are pretty ugly, probably could be cleaned up with String.Format, but it is localized at least.            
            DateInfoPanels[i].SetActive(true);
            // The label shows the week's first day, such as the month name and 3.
            DateInfoPanels[i].GetComponentInChildren<Text>().text = LocalizationManager.GetLocalizedString(months[subtractedDate.Month - 1]) + " " + subtractedDate.Day.ToString();                        
            Weeks.Add(new Vector2(i + 1, count));

            currentDate = subtractedDate;
            subtractedDate = subtractedDate.AddDays(-7);
        }

        DrawGraphViaPoints(Weeks);
    }

    private int GetCountOfActivitiesForPeriod(DateTime start, DateTime end)
    {
        // The start is included and the end is not, so a session on a boundary is counted once.
        Func<DataPoint, bool> filterLambda = (data) => data.Start >= start && data.Start < end;
        // Practice wins when several toggles are on; the overall list is used only when neither
        // practice nor challenge is on.
        if (practiceToggle.isOn)
        {
            return practicePointsList.Count(filterLambda);
        }

        if (challengeToggle.isOn)
        {
            return challengePointsList.Count(filterLambda);
        }
        
        return allPointsList.Count(filterLambda);
    }

    /// <summary>
    /// Disables all the spawned objects and spawns the first month's stats
    /// </summary>
    public void SpawnMonths()
    {
        const int numberOfMonths = numMonthsToDisplay;

        // Kill all current children
        DateInfoPanels.ForEach(g => g.SetActive(false));
        
        var monthPoints = new List<Vector2>();

        DateTime currentDate = DateTime.Now;
        // The first period runs from the first of this month to now, then back one whole month
        // each step.
        DateTime lastMonth = new DateTime(currentDate.Year, currentDate.Month, 1);

        // Set up prefabs with the last 8 months and set proper activity counts for graphing
        for(int i = 0; i < numberOfMonths; ++i)
        {
            int count = GetCountOfActivitiesForPeriod(lastMonth, currentDate);
            
            // If there are not enough prefabs, then spawn more
            if (DateInfoPanels.Count <= i)
            {
                var newPanel = Instantiate(DateInfoPanels[0]);
                newPanel.transform.parent = DateInfoPanels[0].transform.parent;
                newPanel.transform.position = DateInfoPanels[0].transform.position;
                newPanel.transform.localScale = DateInfoPanels[0].transform.localScale;
                DateInfoPanels.Add(newPanel);
            }

            // change text values
            // These strings are pretty ugly, probably could be cleaned up with String.Format, but it is localized at least.
            DateInfoPanels[i].SetActive(true);            
            DateInfoPanels[i].GetComponentInChildren<Text>().text = LocalizationManager.GetLocalizedString(months[lastMonth.Month - 1]) + " " + lastMonth.Year.ToString();            
            monthPoints.Add(new Vector2(i + 1, count));

            currentDate = lastMonth;
            lastMonth = lastMonth.AddMonths(-1);
        }

        DrawGraphViaPoints(monthPoints);
    }

    /// <summary>
    /// Counts are in tenths of the axis top. A highest count of 5 or less gives 50; 23 gives 2.3
    /// and 50; 57 gives 5.7 and 100.
    /// </summary>
    private int GetMaxYAxisValue(List<Vector2> points)
    {
        var maxValue = points.Max(vector2 => vector2.y) / 10f;
        if (maxValue <= 5)
        {
            return 50;
        }

        return 5 * (((int)maxValue / 5) + 1) * 10;
    }

    private void UpdateYAxisLabels(int maxValue)
    {
        // With 100, the labels read 0, 10, 20, and so on.
        int trueMaxValue = maxValue / 10;
        for (int i = 0; i < YAxisLabels.Length; i++)
        {
            YAxisLabels[i].text = (trueMaxValue * i).ToString();
        }
    }

    /// <summary>
    /// Creates the graph based on values
    /// </summary>
    /// <param name="points">all of the points that will be drawn to represent the data</param>
    private void DrawGraphViaPoints(List<Vector2> points)
    {
        DateTime startDate;
        // The span only decides whether anything is drawn; its length does not change the scale.
        if (_sliderStatsView.value == 0)
        {
            startDate = GetStartDateWeeks();
        }
        else
        {
            startDate = GetStartDateMonths();
        }

        TimeSpan span = new TimeSpan();
        span = DateTime.Today - startDate;


        int maxYValue = GetMaxYAxisValue(points);
        UpdateYAxisLabels(maxYValue);

        // Make the graph using the points
        graph.CreateGraph(points, span, maxYValue);
    }

    /// <summary>
    /// Removes all of the spawned prefabs
    /// </summary>
    private void KillsStuff()
    {        
        foreach (GameObject o in objectList)
        {
            DestroyImmediate(o);
        }
        objectList.Clear();
    }

    /// <summary>
    /// Gets the starting date based on the number of months in the past 
    /// from the current day (Based off the current day minus 8 months 
    /// for practice scene)
    /// </summary>
    /// <returns>x - the starting date backwards compared to the current day</returns>
    private DateTime GetStartDateMonths()
    {
        // Uses 30 days per month, so eight months is taken as 240 days.
        int numOfDaysInMonth = 30;
        TimeSpan span = new TimeSpan(numMonthsToDisplay * numOfDaysInMonth, 0, 0, 0);
        return DateTime.Today.Subtract(span);
    }

    /// <summary>
    /// Gets the starting date based on the number of weeks in the past
    /// from the current day (Based off the current day minus 5 weeks 
    /// for practice scene)
    /// </summary>
    /// <returns>x - the starting date backwards compared to the current day</returns>
    private DateTime GetStartDateWeeks()
    {
        const int daysInWeek = 7;
        // Sunday gives 1 and Saturday gives 7, so on a Wednesday the span is 4*7+4 = 32 days.
        int dayOfWeek = (int)DateTime.Today.DayOfWeek + 1;
        TimeSpan span = new TimeSpan((numWeeksToShow - 1) * daysInWeek + dayOfWeek, 0, 0, 0);
        return DateTime.Today.Subtract(span);
    }
    #endregion
}

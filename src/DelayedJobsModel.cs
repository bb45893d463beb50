/*
 * Holds a first-in, first-out queue of delayed jobs plus the current job.
 */
using System.Collections.Generic;

public class DelayedJobsModel
{
    public Queue<DelayedJob> DelayedJobs { get; set; }
    public DelayedJob CurrentDelayedJob { get; set; }

    public DelayedJobsModel()
    {
        DelayedJobs = new Queue<DelayedJob>();
    }
}

using System;


namespace ValraVel.Bo
{
    /// <summary>
    /// Filled by TrialPeriod.ToTrialInfo. There is no unit field, and the trial length is always in
    /// minutes.
    /// </summary>
    public class TrialInfo
    {
        public TrialInfo()
        {

        }

        /// <summary>
        /// Indicates: Should we use trial protection or not
        /// </summary>
        public Boolean UseTrial { get; set; }

        /// <summary>
        /// Trial length in minutes
        /// </summary>
        public int TrialMinutes { get; set; }

        /// <summary>
        /// Indicates: Should we collect launches information or not
        /// </summary>
        public bool UseLaunchesLimit { get; set; }

        /// <summary>
        /// Maximum amount of allowed launches
        /// </summary>
        public Int32 LaunchesMax { get; set; }

        /// <summary>
        /// Indicates: Should we count trial time for each product version
        /// </summary>
        public Boolean NewTrialPeriodEachProductVersion { get; set; }
    }
}

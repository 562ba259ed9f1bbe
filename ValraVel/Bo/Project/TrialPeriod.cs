/*
 * Serializable trial settings: an enable flag, the trial length in minutes along with the unit it
 * is expressed in, an optional launch limit, and a reset per version. ToTrialInfo projects them
 * onto TrialInfo, which carries minutes but no unit.
 */
using System;
using ValraVel.Constants;

namespace ValraVel.Bo.Project
{
    [Serializable]
    public class TrialPeriod
    {
        public TrialPeriod()
        {
            Enabled = true;
            // The default of 14 days is converted to minutes by TrialDimensionHelper, so
            // TrialMinutes and TrialDimension agree from the start.
            TrialMinutes = TrialDimensionHelper.ToMinutes( 14, TrialDimension.Days );
            TrialDimension = TrialDimension.Days;
        }

        public bool Enabled { get; set; }
        public Int32 TrialMinutes { get; set; }

        /// <summary>
        /// ToTrialInfo does not copy this unit; only TrialMinutes reaches TrialInfo.
        /// </summary>
        public TrialDimension TrialDimension { get; set; }

        public Boolean LimitOfLaunches { get; set; }
        /// <summary>
        /// LaunchesQuantity is copied to LaunchesMax even when LimitOfLaunches is false.
        /// </summary>
        public Int32 LaunchesQuantity { get; set; }

        public Boolean NewTrialEachVersion { get; set; }

        public TrialInfo ToTrialInfo()
        {
            return new TrialInfo
            {
                UseTrial = Enabled,
                LaunchesMax = LaunchesQuantity,
                NewTrialPeriodEachProductVersion = NewTrialEachVersion,
                TrialMinutes = TrialMinutes,
                UseLaunchesLimit = LimitOfLaunches
            };
        }

        /// <summary>
        /// Copies all six properties. A property added to this class must also be added here and,
        /// if needed, in ToTrialInfo.
        /// </summary>
        public void Update( TrialPeriod trialSrc )
        {
            Enabled = trialSrc.Enabled;
            TrialMinutes = trialSrc.TrialMinutes;
            NewTrialEachVersion = trialSrc.NewTrialEachVersion;
            TrialDimension = trialSrc.TrialDimension;
            LimitOfLaunches = trialSrc.LimitOfLaunches;
            LaunchesQuantity = trialSrc.LaunchesQuantity;
        }
    }

}

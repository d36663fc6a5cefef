/*
 * Keeps app-rating bookkeeping in Xamarin.Essentials Preferences under three keys: the last rated
 * build string, the last rated version as dotted text, and the next date to ask for a rating,
 * stored as ticks. One lazily created instance serves all callers. Versions are written with four
 * parts and parsed back part by part. A stored rating date can only move earlier unless it is
 * removed first.
 */
using System;
using Xamarin.Essentials;

namespace ZenveZa
{
  
	public class SACPreference
	{
		private static SACPreference _instance;
        public readonly string KLastRatingVersion = "LastRatingVersion";
        public readonly string KLastRatingBuild = "LastRatingBuild";
        public readonly string KRatingToBeAskedOn = "RatingDate";
        public readonly int AddAddionalDays = 2;

        public static SACPreference Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SACPreference();
				}
				return _instance;
			}
		}

        private int GetIndexOfObjectInInt(string[] versionList, int index)
        {
            // A missing or non-numeric part reads as 0.
            if (versionList.Length > index)
            {
                int.TryParse(versionList[index], out int value);
                return value;
            }
            return 0;
        }

        public void SetLastRatingBuildNumber(string buildVersion) 
		{
			Preferences.Set(KLastRatingBuild, buildVersion);
		}

		public string GetLastRatingBuildNumber()
		{
			return Preferences.Get(KLastRatingBuild, string.Empty);
		}

        public Version GetLastRatingVersion()
        {
			string lastVersion = Preferences.Get(KLastRatingVersion, string.Empty);

            if (string.IsNullOrEmpty(lastVersion))
            {
                return null;
            }

			var version = lastVersion.Split('.');

			int major = GetIndexOfObjectInInt(version, 0);

			int minor = GetIndexOfObjectInInt(version, 1);

			int build = GetIndexOfObjectInInt(version, 2);

			int revision = GetIndexOfObjectInInt(version, 3);

			// Parts that are absent parse to 0, so "1.2" becomes 1.2.0.0. A stored "1.2.-1.-1" has
			// revision -1 and build -1, so the minor branch gives 1.2.
			Version lastVersionSaved = null;

			if (revision >= 0)
			{
				lastVersionSaved = new Version(major, minor, build, revision);
			}
			else if (build >= 0)
			{
				lastVersionSaved = new Version(major, minor, build);
			}
			else if (minor >= 0)
			{
				lastVersionSaved = new Version(major, minor);
			}

			return lastVersionSaved;
        }

		public void SetLastRatingVersion(Version version)
		{
			// A Version's unset Build and Revision are -1 and are written that way, so
			// Version(1,2) is stored as "1.2.-1.-1".
			string[] versionList = new string[] { version.Major.ToString(),
				                                  version.Minor.ToString(),
				                                  version.Build.ToString(),
				                                  version.Revision.ToString() };
			string versionPath = string.Join(".", versionList);
			Preferences.Set(KLastRatingVersion, versionPath);
		}

        public void RemoveRatingDateFromPreference()
        {
			Preferences.Remove(KRatingToBeAskedOn);
        }

		public void SetRatingDateInPreference(DateTime datetime)
		{
			var isDateIsSet = IsRatingDateSet();
			var scheduledDate = GetRatingDateFromPreference();
			// An earlier stored date wins; the new date is written only when none is set or it is
			// not later.
			if (isDateIsSet && scheduledDate.Ticks < datetime.Ticks) 
			{
				return;
			}
            
			Preferences.Set(KRatingToBeAskedOn, datetime.Ticks);
        }

		public bool IsRatingDateSet() 
		{
			var date = Preferences.Get(KRatingToBeAskedOn, 0L);

			// The 0 default means unset; any stored value above 100 ticks counts as a date.
			return date > 100;
		}

		public DateTime GetRatingDateFromPreference()
		{
			var date = Preferences.Get(KRatingToBeAskedOn, 0L);

			// With nothing stored, 0 ticks gives DateTime.MinValue.
			return new DateTime(date);
		}



     
	}
}

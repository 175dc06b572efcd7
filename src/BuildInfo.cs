/*
 * Stores build metadata as an asset, keeping the build date as a string so that it serializes.
 */
using System;
using System.Globalization;
using UnityEngine;

[CreateAssetMenu]
public class BuildInfo : ScriptableObject
{
	public DateTime buildDate
	{
		get
		{
			DateTime result;
			// Reading and writing both use the invariant culture, so the stored text parses the
			// same under any device locale. An empty or unparsable string yields a fixed default
			// date.
			if (DateTime.TryParse(this.buildDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
			{
				return result;
			}
			return new DateTime(2018, 3, 1);
		}
		set
		{
			this.buildDateString = value.ToString( CultureInfo.InvariantCulture );
		}
	}

	[SerializeField]
	private string buildDateString;

    public string bundleVersion;
}

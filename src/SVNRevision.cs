/*
 * Loads the SVN_Revision text resource on first call, trims and caches it, and retries while still
 * empty.
 */
using UnityEngine;

public static class SVNRevision {
	static string revision = string.Empty;
	
	public static string GetRevision() {
		if (revision == string.Empty) {
			TextAsset svnRevision = Resources.Load ("SVN_Revision") as TextAsset;
			if(svnRevision != null) {
				revision = svnRevision.text.Trim();
			}
		}
		return revision;
	}
}

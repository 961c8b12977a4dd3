namespace Elvinor.FrogeSurvivors {
	/// <summary>
	/// The project's save layer over Easy Save 3. Save and Load go through ES3's in-memory cache
	/// of the file, so a value saved earlier in the session loads back before the file is stored.
	/// Only StoreCachedFile writes the file to disk. File paths are relative to
	/// Application.persistentDataPath.
	/// </summary>
	public static class ESHelper {
		public static void Save<T>(string a_key, T a_value, string a_file) {
			ES3.Save<T>(a_key, a_value, GetCacheSettings(a_file));
		}

		/// <summary>
		/// A key or file that is missing gives a_defaultValue.
		/// </summary>
		public static T Load<T>(string a_key, string a_file, T a_defaultValue = default) {
			return ES3.Load<T>(a_key, a_defaultValue, GetCacheSettings(a_file));
		}

		/// <summary>
		/// Writes the cached file to disk.
		/// </summary>
		public static void StoreCachedFile(string a_file) {
			ES3.StoreCachedFile(a_file);
		}

		private static ES3Settings GetCacheSettings(string a_file) {
			return new ES3Settings(a_file, ES3.Location.Cache);
		}
	}
}

using System;

namespace Solrevia.ApplicationBlocks.ArseneLupin {
	public class OnProcessingUrlDetailsEventArgs : EventArgs
	{
		/// <summary>
		/// Url
		/// </summary>
		public string Url { get; set; }
		/// <summary>
		/// Processed AdInfo object
		/// </summary>
		/// <remarks>Should only be modified on the OnBeforeProcessingUrlDetails event</remarks>
		public AdInfo AdInfo { get; set; }

		//error happened during processing
		public Exception Error { get; set; }

		//cancel processing urls
		public bool Cancel { get; set; }
		/// <summary>
		/// Set to true in the OnBeforeProcessingUrlDetails event to stop the url details processing.
		/// </summary>
		public bool DontProcess { get; set; }

		//helpers
		/// <summary>
		/// Total number of ads tha have/will been processed
		/// </summary>
		public int TotalAds { get; set; }
		/// <summary>
		/// Current ad
		/// </summary>
		public int CurrentAd { get; set; }
	}
}

using System;
using System.Collections.Generic;

namespace Solrevia.ApplicationBlocks.ArseneLupin {
	/// <summary>
	/// Holds the basic information about a single ad
	/// </summary>
	public class AdInfo {
		/// <summary>
		/// If an Error happened while processing the url
		/// </summary>
		public Exception Error { get; set; }
		/// <summary>
		/// Url for ad that will be processed
		/// </summary>
		public string Url { get; set; }
		/// <summary>
		/// A dictionary containing the extracted values
		/// The Key is the Pattern name and the value is the value extracted for
		/// that pattern.
		/// For Example an AdInfo object which extends AdInfo that has a
		/// property 'Title' and Values["Title"] will have the same value
		/// as the Title property.
		/// This allows several AdInfo objects to be easly converted to an
		/// Array.
		/// </summary>
		public Dictionary<string, object> Values { get; set; }

		/// <summary>
		/// Values starts out empty and never null, so callers can add pattern results without
		/// checking first.
		/// </summary>
		public AdInfo()
		{
			this.Values = new Dictionary<string, object>();
		}

		/// <summary>
		/// Convertts the object to an string array
		/// </summary>
		/// <returns></returns>
		public virtual string[] ToArray()
		{
			// The base type has no fields to convert, so it returns null; derived types override
			// this to produce their own array.
			return null;
		}
	}
}

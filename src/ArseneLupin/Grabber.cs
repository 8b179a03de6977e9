using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Solrevia.ApplicationBlocks.HttpUtils;

namespace Solrevia.ApplicationBlocks.ArseneLupin {
	/// <summary>
	/// T builds the ad records and must have a parameterless constructor, since Process creates a
	/// new one on every run.
	/// </summary>
	public class Grabber<T, K> where T : AdInfoProcessor<K>, new() where K : AdInfo, new()
	{
		#region Events
			#region OnGetPage
			public delegate void OnGetPageHandler(OnGrabberProgressEventArgs e);
			public event OnGetPageHandler OnGetPage; 
			#endregion

			#region OnMatchUrl
			public delegate void OnMatchUrlHandler(OnGrabberProgressEventArgs e);
			public event OnMatchUrlHandler OnMatchUrl; 
			#endregion
			#region OnProcessingUrlDetails
			public delegate void OnProcessingUrlDetailsHandler(OnProcessingUrlDetailsEventArgs e);
			/// <summary>
			/// This event is raised with every url
			/// </summary>
			public event OnProcessingUrlDetailsHandler OnProcessingUrlDetails;
			#endregion
			#region OnBeforeProcessingUrlDetails
			public delegate void OnBeforeProcessingUrlDetailsHandler(OnProcessingUrlDetailsEventArgs e);
			/// <summary>
			/// This event is raised with every url, before processing url details
			/// </summary>
			public event OnBeforeProcessingUrlDetailsHandler OnBeforeProcessingUrlDetails;
			#endregion
			#region OnDone
			public delegate void OnDoneHandler(OnGrabberProgressEventArgs e);
			public event OnDoneHandler OnDone;
			#endregion
		#endregion

		

		/// <summary>
		/// Base Url
		/// </summary>
		public string BaseURL { get; set; }
		/// <summary>
		/// String that indicates the start of the details block
		/// </summary>
		public string StripTagStart { get; set; }
		/// <summary>
		/// String that indicates the end of the details block
		/// </summary>
		public string StripTagEnd { get; set; }

		public string UrlRegexPattern { get; set; }
		public StringTransformer UrlRegexTransformations { get; set; }

		/// <summary>
		/// Page from where to start grabing the urls
		/// </summary>
		public int StartPage { get; set; }
		/// <summary>
		/// Total of pages to grab
		/// </summary>
		public int PagesToGrab { get; set; }

		/// <summary>
		/// Defines how work should be done to iterate the pages
		/// when requesting a new page
		/// </summary>
		public enum PageStepTypes
		{
			/// <summary>
			/// New page will have p+1
			/// </summary>
			Index,
			/// <summary>
			/// New page will have p+NumberOfPagesToSkip
			/// </summary>
			NumberOfPages 
		}

		/// <summary>
		/// Defines how iteration through pages should be done
		/// </summary>
		public PageStepTypes PageStepType { get; set; }
		/// <summary>
		/// Defines how many pages should be skiped every page.
		/// </summary>
		public int PageStepNumberOfPages { get; set; }

		/// <summary>
		/// Page encoding
		/// </summary>
		public string PageEncoding { get; set; }

		public StringTransformer StringTransformations { get; set; }
		
		protected AdInfoProcessor<K> _AdInfoProcessor { get; set; }

		public Grabber()
		{
			this.PagesToGrab = 1;
			this.StartPage = 1;
			this.PageStepType = PageStepTypes.Index;
			this.PageStepNumberOfPages = 1;
			this.PageEncoding = "utf-8";
			this.StringTransformations = new StringTransformer();
			this.UrlRegexTransformations = new StringTransformer();
		}

		/// <summary>
		/// Goes throguh each page defined by the properties, getting url details urls.
		/// </summary>
		/// <returns>List of url details urls</returns>
		public virtual List<string> GetDetailsUrls()
		{
			//variables
			List<string> rList = new List<string>();
			OnGrabberProgressEventArgs e = new OnGrabberProgressEventArgs();

			e.TotalPages = this.PagesToGrab;
			e.CurrentMatches = 0;
			e.TotalMatches = 0;
			e.CurrentPage = 0;

			//grab every page
			for (int p = this.StartPage; p < this.StartPage + this.PagesToGrab; p++)
			{
				int currentPage = p;
				if (this.PageStepType == PageStepTypes.NumberOfPages)
				{
					// Turns the page counter into a start offset, for example p = 3 with a step of
					// 20 gives 41, which BaseURL takes as {0}.
					currentPage = ((p - 1) * this.PageStepNumberOfPages) + 1;
				}

				//current page url
				string pageUrl = String.Format(this.BaseURL, currentPage);
				// CurrentPage counts pages fetched from 1 and does not follow currentPage, so it
				// stays in step with TotalPages.
				e.CurrentPage++;
				e.CurrentMatchInPage = 0;
				e.TotalMatchesInPage = 0;
				e.Url = pageUrl;

				//raise event get page
				if (this.OnGetPage != null)
				{
					this.OnGetPage(e);
				}

				//cancel process
				if (e.Cancel)
				{
					if(this.OnDone != null){this.OnDone(e);}
					return rList;
				}

				//get page contentes
				string html = HttpHelper.Get(pageUrl, 100000);

				// An empty or null download is skipped silently and the loop goes on to the next
				// page.
				if (!String.IsNullOrEmpty(html))
				{
					//strip content
					int pStart = html.IndexOf(this.StripTagStart);
					// StripTagEnd is searched after StripTagStart, so an end marker that also
					// appears before the start marker is passed over.
					if (pStart < 0) { throw new Exception("Listing: Start index error"); }
					int pEnd = html.IndexOf(this.StripTagEnd, pStart + this.StripTagStart.Length);
					if (pEnd < 0) { throw new Exception("Listing: End index error"); }
					int length = pEnd - pStart;
					if (length > 0)
					{
						html = html.Substring(pStart, length);
					}
					
					//run the matching
					this.StringTransformations.StringToTransform = html;
					// The replacements run on the cut-out block before matching, so
					// UrlRegexPattern has to match the transformed text.
					MatchCollection mc = Regex.Matches(this.StringTransformations.TransformString(), this.UrlRegexPattern, RegexOptions.Compiled);
					//raise the event to let the user know how many matches will be returned
					e.TotalMatchesInPage = mc.Count;
					// TotalMatches grows page by page, so it only covers pages fetched so far.
					e.TotalMatches += e.TotalMatchesInPage;
					e.CurrentMatchInPage = 0;
					//iterate matches
					foreach (Match m in mc)
					{
						this.UrlRegexTransformations.StringToTransform = m.Value;
						string url = this.UrlRegexTransformations.TransformString();
						// The url is trimmed before it is stored, but e.Url gets the untrimmed
						// value.
						rList.Add(url.Trim());

						// The same args object is reused for every page and match, so a handler
						// that keeps it will see later values.
						e.Url = url;
						e.CurrentMatchInPage++;
						e.CurrentMatches++;
						
						//Raise the event to let the user know we are getting somewhere
						if (this.OnMatchUrl != null)
						{
							this.OnMatchUrl(e);
						}
						//cancel process
						if (e.Cancel)
						{
							if(this.OnDone != null){this.OnDone(e);}
							return rList;
						}
					}//mc loop end
				}
				
			}//page for end

			if (this.OnDone != null) { this.OnDone(e); }
			return rList;
		}

		/// <summary>
		/// Runs the Grabber.
		/// </summary>
		/// <remarks>
		/// First a list of url details is processed by the GetDetailsUrls() method.
		/// Then for each url in the returned list a AdInfoProccesser is used to gather the extra
		/// data for the url.
		/// </remarks>
		/// <returns>List of the processed ads. If an Error happened while processing the url the returned object will have the Error property set</returns>
		public virtual List<K> Process()
		{
			_AdInfoProcessor = new T();
			// Each run attaches fresh handlers to a new processor, so the processor's events reach
			// this grabber's own events.
			_AdInfoProcessor.OnProcessingUrlDetails += new AdInfoProcessor<K>.OnProcessingUrlDetailsHandler(this._AdInfoProcessor_OnProcessingUrlDetails);
			_AdInfoProcessor.OnBeforeProcessingUrlDetails += new AdInfoProcessor<K>.OnBeforeProcessingUrlDetailsHandler(_AdInfoProcessor_OnBeforeProcessingUrlDetails);
			// All listing pages are fetched before any detail processing starts.
			_AdInfoProcessor.SetUrls(this.GetDetailsUrls().ToArray());
			// If the listing is cancelled, the urls found before the cancel are still processed.
			return _AdInfoProcessor.Process();
		}
		private void _AdInfoProcessor_OnBeforeProcessingUrlDetails(OnProcessingUrlDetailsEventArgs e)
		{
			if (this.OnBeforeProcessingUrlDetails != null)
			{
				this.OnBeforeProcessingUrlDetails(e);
			}
		}

		protected virtual void _AdInfoProcessor_OnProcessingUrlDetails(OnProcessingUrlDetailsEventArgs e)
		{
			if (this.OnProcessingUrlDetails != null)
			{
				this.OnProcessingUrlDetails(e);
			}
		}
	}

	public class OnGrabberProgressEventArgs : EventArgs
	{
		public int CurrentPage { get; set; }
		public int TotalPages { get; set; }

		public int CurrentMatchInPage { get; set; }
		public int TotalMatchesInPage { get; set; }

		public int CurrentMatches { get; set; }
		public int TotalMatches { get; set; }

		public string Url { get; set; }

		public bool Cancel { get; set; }
	}

}

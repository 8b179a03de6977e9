using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Solrevia.ApplicationBlocks.HttpUtils;

namespace Solrevia.ApplicationBlocks.ArseneLupin
{
    /// <summary>
    /// Processes a list of urls and creates a list of AdInfo objects from that urls.
    /// </summary>
    public class AdInfoProcessor<T> where T : AdInfo, new()
    {
        #region Events
        public delegate void OnProcessingUrlDetailsHandler(OnProcessingUrlDetailsEventArgs e);
        public delegate void OnBeforeProcessingUrlDetailsHandler(OnProcessingUrlDetailsEventArgs e);
        /// <summary>
        /// This event is raised with every url
        /// </summary>
        public virtual event OnProcessingUrlDetailsHandler OnProcessingUrlDetails;
        /// <summary>
        /// This event is raised with every url, before processing url details
        /// </summary>
        public virtual event OnBeforeProcessingUrlDetailsHandler OnBeforeProcessingUrlDetails;
        #endregion

        protected Dictionary<string, string> _RegexPatterns { get; set; }
        protected Dictionary<string, StringTransformer> _Transformations { get; set; }
        protected List<T> _Ads { get; set; }

        /// <summary>
        /// Page encoding
        /// </summary>
        public string PageEncoding { get; set; }

        /// <summary>
        /// With no urls, the ad list is empty until SetUrls is called.
        /// </summary>
        public AdInfoProcessor() : this( new string[]{}) { }

        public AdInfoProcessor(string[] urls)
        {
            this.PageEncoding = "utf-8";
            this._RegexPatterns = new Dictionary<string, string>();
            this._Transformations = new Dictionary<string, StringTransformer>();
            // SetUrls runs last so the ads are built after the other collections exist.
            this.SetUrls(urls);
        }
        
        /// <summary>
        /// Set the urls that will be processed
        /// </summary>
        /// <param name="urls"></param>
        public void SetUrls(string[] urls)
        {
            // Replaces any earlier ads, so calling SetUrls again discards ads already built, with
            // their Values and Error.
            this._Ads = new List<T>();
            foreach (string s in urls)
            {
                T n = new T();
                n.Url = s;
                this._Ads.Add(n);
            }
        }

        #region Patterns
        /// <summary>
        /// Adds an RegEx pattern and a set of transformations
        /// </summary>
        /// <param name="key">Pattern name</param>
        /// <param name="regexPattern">RegEx pattern</param>
        /// <param name="transformations">String transformations</param>
        public void AddPattern(string key, string regexPattern, StringTransformer transformations)
        {
            // Both dictionaries take the same key, so AddPattern throws on a duplicate key; if the
            // first Add fails the second never runs.
            this._RegexPatterns.Add(key, regexPattern);
            this._Transformations.Add(key, transformations);
        }
        /// <summary>
        /// Removes a pattern. The Pattern key must be the same used when the pattern was added
        /// </summary>
        /// <param name="key">Pattern key</param>
        public void RemovePattern(string key)
        {
            // Removing a key that was never added does nothing in either dictionary.
            this._RegexPatterns.Remove(key);
            this._Transformations.Remove(key);
        }
        #endregion

        /// <summary>
        /// Processes every url: downloads its page and stores in the ad's Values what each pattern
        /// matches, after the pattern's transformations. An error is stored in the ad's Error, and
        /// the next url is processed.
        /// </summary>
        public virtual List<T> Process()
        {
            for (int i = 0; i < this._Ads.Count; i++)
            {
                T ad = this._Ads[i];
                OnProcessingUrlDetailsEventArgs e = new OnProcessingUrlDetailsEventArgs();
                e.Url = ad.Url;
                e.AdInfo = ad;
                e.TotalAds = this._Ads.Count;
                e.CurrentAd = i + 1;

                if (this.OnBeforeProcessingUrlDetails != null)
                {
                    this.OnBeforeProcessingUrlDetails(e);
                    // DontProcess is read only when a before-handler is attached; when it is set, the
                    // url is skipped and the processing event is not raised for it.
                    if(e.DontProcess)
                    {
                        continue;
                    }
                }
                try
                {
                    string html = HttpHelper.Get(ad.Url, 100000);
                    foreach (string key in this._RegexPatterns.Keys)
                    {
                        this._Transformations[key].StringToTransform = Regex.Match(html, this._RegexPatterns[key]).Value;
                        ad.Values[key] = this._Transformations[key].TransformString();
                    }
                }
                catch (Exception ex)
                {
                    ad.Error = ex;
                    e.Error = ex;
                }
                if (this.OnProcessingUrlDetails != null)
                {
                    this.OnProcessingUrlDetails(e);
                }
                // The ads not reached stay as SetUrls built them.
                if (e.Cancel)
                {
                    break;
                }
            }
            return _Ads;
        }
    }
}

/*
 * Tests how Grabber walks listing pages and collects ad links. It also supplies the shared grabber
 * setup and listing that AdInfoProcessorTests reuse. NewGrabber points a grabber at a PageServer,
 * and Listing holds two listing pages whose plain ul blocks contain three ad links in all, plus
 * links outside them that must be ignored.
 */
using System;
using System.Collections.Generic;
using Solrevia.ApplicationBlocks.ArseneLupin;
using Xunit;

namespace Solrevia.ApplicationBlocks.Tests
{
    public class GrabberTests
    {
        internal static Grabber<T, K> NewGrabber<T, K>(PageServer server) where T : AdInfoProcessor<K>, new() where K : AdInfo, new()
        {
            Grabber<T, K> grabber = new Grabber<T, K>();
            // {0} receives the start value of each page, and with two pages stepped by 20 the
            // tests expect start=1 and then start=21.
            grabber.BaseURL = server.BaseUrl + "list?start={0}";
            grabber.PagesToGrab = 2;
            grabber.PageStepType = Grabber<T, K>.PageStepTypes.NumberOfPages;
            grabber.PageStepNumberOfPages = 20;
            grabber.StripTagStart = "<ul>";
            grabber.StripTagEnd = "</ul>";
            grabber.UrlRegexPattern = "href=\"[^\"]+\"";
            // For href="/ad/1" the first replacement gives the base url followed by ad/1" and the
            // second drops the closing quote, leaving the full ad url.
            grabber.UrlRegexTransformations.AddTransformation("href=\"/", server.BaseUrl);
            grabber.UrlRegexTransformations.AddTransformation("\"", "");
            return grabber;
        }

        internal static Dictionary<string, string> Listing()
        {
            // The menu list opens with <ul class="menu">, which is not the literal <ul> start tag,
            // and /next sits after </ul>, so only ad/1 and ad/2 fall inside the stripped part of
            // the first page.
            return new Dictionary<string, string>
            {
                { "list?start=1", "<ul class=\"menu\"><li><a href=\"/menu\">menu</a></ul><ul><li><a href=\"/ad/1\">1</a><li><a href=\"/ad/2\">2</a></ul><a href=\"/next\">" },
                { "list?start=21", "<ul><li><a href=\"/ad/3\">3</a></ul>" },
            };
        }

        [Fact]
        public void GetDetailsUrls_WalksThePagesAndTakesTheLinksInsideTheStripTags()
        {
            using (PageServer server = new PageServer(Listing()))
            {
                Grabber<AdInfoProcessor<AdInfo>, AdInfo> grabber = NewGrabber<AdInfoProcessor<AdInfo>, AdInfo>(server);
                List<string> pages = new List<string>();
                int matches = 0;
                OnGrabberProgressEventArgs done = null;
                grabber.OnGetPage += e => pages.Add(e.Url);
                grabber.OnMatchUrl += e => matches++;
                grabber.OnDone += e => done = e;

                List<string> urls = grabber.GetDetailsUrls();

                Assert.Equal(new[] { server.BaseUrl + "ad/1", server.BaseUrl + "ad/2", server.BaseUrl + "ad/3" }, urls);
                Assert.Equal(new[] { server.BaseUrl + "list?start=1", server.BaseUrl + "list?start=21" }, pages);
                Assert.Equal(3, matches);
                Assert.Equal(2, done.CurrentPage);
                Assert.Equal(3, done.TotalMatches);
            }
        }

        [Fact]
        public void GetDetailsUrls_StopsOnCancelAndThrowsWithoutStripTagStart()
        {
            using (PageServer server = new PageServer(Listing()))
            {
                Grabber<AdInfoProcessor<AdInfo>, AdInfo> grabber = NewGrabber<AdInfoProcessor<AdInfo>, AdInfo>(server);
                bool done = false;
                // Cancelling in the first match stops collecting after ad/1, but OnDone is still
                // raised.
                grabber.OnMatchUrl += e => e.Cancel = true;
                grabber.OnDone += e => done = true;
                Assert.Equal(new[] { server.BaseUrl + "ad/1" }, grabber.GetDetailsUrls());
                Assert.True(done);

                grabber = NewGrabber<AdInfoProcessor<AdInfo>, AdInfo>(server);
                // No <ol> occurs in either page, so finding the start of the listing fails with a
                // plain Exception.
                grabber.StripTagStart = "<ol>";
                Exception ex = Assert.Throws<Exception>(() => grabber.GetDetailsUrls());
                Assert.Equal("Listing: Start index error", ex.Message);
            }
        }
    }
}

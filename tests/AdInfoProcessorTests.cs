/*
 * Checks that grabbing a served listing fills each car ad from its own page through the
 * processor's patterns, and that the processor's events can skip ads, stop the run and see
 * failures. Site adds ad pages to the listing from GrabberTests. Both tests serve it through
 * PageServer: the first drives Grabber.Process end to end, and the second hands urls straight to
 * the processor.
 */
using System.Collections.Generic;
using System.Net.Http;
using Solrevia.ApplicationBlocks.ArseneLupin;
using Xunit;

namespace Solrevia.ApplicationBlocks.Tests
{
    public class CarAd : AdInfo
    {
        public override string[] ToArray()
        {
            return new string[] { (string)this.Values["Title"], (string)this.Values["Price"] };
        }
    }

    public class CarAdProcessor : AdInfoProcessor<CarAd>
    {
        public CarAdProcessor()
        {
            StringTransformer title = new StringTransformer();
            title.AddTransformation("<h1>", "");
            title.AddTransformation("</h1>", "");
            this.AddPattern("Title", "<h1>.*?</h1>", title);
            StringTransformer price = new StringTransformer();
            price.AddTransformation("Price:", "");
            price.AddTransformation("EUR", "");
            // The match "Price: 1200 EUR" loses "Price:" and "EUR", leaving " 1200 ", and the trim
            // StringTransformer applies when it has replacements turns that into "1200".
            this.AddPattern("Price", @"Price: \d+ EUR", price);
        }
    }

    public class AdInfoProcessorTests
    {
        private static Dictionary<string, string> Site()
        {
            // ad/3 is listed but has no page, so it answers 404.
            Dictionary<string, string> pages = GrabberTests.Listing();
            pages.Add("ad/1", "<h1>Red car</h1><p>Price: 1200 EUR</p>");
            pages.Add("ad/2", "<h1>Blue van</h1><p>Price: 900 EUR</p>");
            return pages;
        }

        [Fact]
        public void GrabberProcess_FillsEachAdFromItsPageAndRecordsTheError()
        {
            using (PageServer server = new PageServer(Site()))
            {
                Grabber<CarAdProcessor, CarAd> grabber = GrabberTests.NewGrabber<CarAdProcessor, CarAd>(server);
                List<OnProcessingUrlDetailsEventArgs> seen = new List<OnProcessingUrlDetailsEventArgs>();
                grabber.OnProcessingUrlDetails += e => seen.Add(e);

                List<CarAd> ads = grabber.Process();

                // Three ads come back although ad/3 answers 404, because the failed ad stays in
                // the list with its HttpRequestException in Error instead of ending the run.
                Assert.Equal(3, ads.Count);
                Assert.Equal(new[] { "Red car", "1200" }, ads[0].ToArray());
                Assert.Equal(new[] { "Blue van", "900" }, ads[1].ToArray());
                Assert.Null(ads[1].Error);
                Assert.IsType<HttpRequestException>(ads[2].Error);
                Assert.Equal(3, seen.Count);
                Assert.Same(ads[2], seen[2].AdInfo);
                Assert.Same(ads[2].Error, seen[2].Error);
                Assert.Equal(server.BaseUrl + "ad/3", seen[2].Url);
                // CurrentAd counts from 1 and TotalAds is the number of urls found, so the third
                // ad reports 3 of 3.
                Assert.Equal(3, seen[2].CurrentAd);
                Assert.Equal(3, seen[2].TotalAds);
            }
        }

        [Fact]
        public void Process_SkipsOnDontProcessStopsOnCancelAndDropsARemovedPattern()
        {
            using (PageServer server = new PageServer(Site()))
            {
                CarAdProcessor processor = new CarAdProcessor();
                // With Price removed, only Title is read, so ad/2 ends up with a single value.
                processor.RemovePattern("Price");
                processor.SetUrls(new[] { server.BaseUrl + "ad/1", server.BaseUrl + "ad/2", server.BaseUrl + "ad/1" });
                int processed = 0;
                // CurrentAd 1 is the first url, so ad/1 is skipped and keeps empty Values.
                processor.OnBeforeProcessingUrlDetails += e => e.DontProcess = e.CurrentAd == 1;
                // Cancelling on the first ad that is actually read (ad/2) stops the loop, so
                // processed ends at 1 and the repeated ad/1 at the end is not fetched.
                processor.OnProcessingUrlDetails += e => { processed++; e.Cancel = true; };

                List<CarAd> ads = processor.Process();

                Assert.Equal(1, processed);
                Assert.Empty(ads[0].Values);
                Assert.Equal(new Dictionary<string, object> { { "Title", "Blue van" } }, ads[1].Values);
                Assert.Empty(ads[2].Values);
            }
        }
    }
}

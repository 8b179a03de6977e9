using System;
using Solrevia.ApplicationBlocks.ArseneLupin;

namespace Solrevia.ApplicationBlocks.Example
{
    /// <summary>
    /// A flat to rent, with its title and rent
    /// </summary>
    public class FlatAd : AdInfo
    {
        public override string[] ToArray()
        {
            return new string[] { this.Url, (string)this.Values["Title"], (string)this.Values["Rent"] };
        }
    }

    /// <summary>
    /// Reads the title and the rent of a flat from its ad page
    /// </summary>
    public class FlatAdProcessor : AdInfoProcessor<FlatAd>
    {
        public FlatAdProcessor()
        {
            StringTransformer title = new StringTransformer();
            title.AddTransformation("<h1>", "");
            title.AddTransformation("</h1>", "");
            this.AddPattern("Title", "<h1>.*?</h1>", title);
            StringTransformer rent = new StringTransformer();
            rent.AddTransformation("<p class=\"rent\">", "");
            rent.AddTransformation("</p>", "");
            this.AddPattern("Rent", "<p class=\"rent\">.*?</p>", rent);
        }
    }

    /// <summary>
    /// Grabs the flats listed on the site whose base url is the first argument
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string site = args[0].TrimEnd('/') + "/";
            Grabber<FlatAdProcessor, FlatAd> grabber = new Grabber<FlatAdProcessor, FlatAd>();
            grabber.BaseURL = site + "list{0}.html";
            grabber.PagesToGrab = 2;
            grabber.StripTagStart = "<ul class=\"ads\">";
            grabber.StripTagEnd = "</ul>";
            grabber.UrlRegexPattern = "href=\"[^\"]+\"";
            grabber.UrlRegexTransformations.AddTransformation("href=\"", site);
            grabber.UrlRegexTransformations.AddTransformation("\"", "");
            foreach (FlatAd ad in grabber.Process())
            {
                Console.WriteLine(ad.Error == null ? String.Join(" | ", ad.ToArray()) : ad.Url + " | error: " + ad.Error.Message);
            }
        }
    }
}

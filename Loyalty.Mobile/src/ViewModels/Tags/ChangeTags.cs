/*
 * Rewrites the HTML of a WebView's HtmlWebViewSource in place so that it uses the app's font and
 * card styling. Each method changes the same source object and returns it, or returns null when
 * the source is not HTML. A final helper builds a whole advertisement page from raw HTML.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Tags
{
    public static class ChangeTags
    {
        private static readonly string FontFamily = "'Montserrat', sans-serif";
        private static readonly string URLFontFamily = "'https://fonts.googleapis.com/css2?family=Montserrat&display=swap'";

        /// <summary>
        /// The lazy match stops at the first quote followed by a closing angle bracket, so only one
        /// opening div_img tag is matched at a time. Because "." does not match newlines, a style
        /// that spans lines is left alone.
        /// </summary>
        private static readonly string pattern = "<div class=\"div_img\" style=\".+?\">";

        public static HtmlWebViewSource HtmlWebViewSourceReplacementTags(this WebViewSource webViewSource)
        {
            if (!(webViewSource is HtmlWebViewSource viewSource))
                return default;

            // These are plain substring swaps across the whole document. Every "margin-bottom:
            // 10px;" is changed, not just the one on a particular element. Only h2 tags that start
            // with a style attribute become h4, and only a bare "<body>" tag gets the background
            // and font.
            var replacementDictionary = new System.Collections.Generic.Dictionary<string, string>
            {
                { "margin-bottom: 10px;", "margin-bottom: 20px; margin-top: -5px;"},
                { "<h2 style=\"","<h4 style=\"padding-top: 10px; "},
                { "</h2>", "</h4>" },
                { "<body>", "<body style=\"background-color: #fafafa; height: 100%; font-family: "+FontFamily+"\">" }
            };

            foreach (var replacementTags in replacementDictionary)
            {
                viewSource.Html = viewSource.Html.Replace(replacementTags.Key, replacementTags.Value);
            }

            return viewSource;
        }

        public static HtmlWebViewSource HtmlWebViewNotificationClearStyleOfDivImg(this WebViewSource webViewSource)
        {
            if (!(webViewSource is HtmlWebViewSource viewSource))
                return default;

            var regexClearStyle = new Regex(pattern);
            // After the regex swap, the plain Replace adds the font @import to the start of each
            // text/css style block. HTML with no such block gets the new div styling but no font
            // import.
            viewSource.Html = regexClearStyle.Replace(viewSource.Html, "<div class=\"div_img\" style=\" font-family: " + FontFamily + "; \">")
                                             .Replace("<style type=\"text/css\">", "<style type=\"text/css\"> @import url(" + URLFontFamily + ");");

            return viewSource;
        }

        /// <summary>
        /// Same rewrite as the other two div_img variants, but with full card styling. It is
        /// declared without "this", so it is called as a plain static method.
        /// </summary>
        public static HtmlWebViewSource HtmlWebViewSourceClearStyleOfDivImg(WebViewSource webViewSource)
        {
            if (!(webViewSource is HtmlWebViewSource viewSource))
                return default;

            var regexClearStyle = new Regex(pattern);
            viewSource.Html = regexClearStyle.Replace(viewSource.Html, "<div class=\"div_img\" style=\" font-family: " + FontFamily + "; height: 100%; box-shadow: 0px 0px 2px 0px #D3D3D3; border-radius: 20px; margin-bottom: 10px; padding: 10px; word-wrap: break-word; \">")
                                             .Replace("<style type=\"text/css\">", "<style type=\"text/css\"> @import url(" + URLFontFamily + ");");

            return viewSource;
        }

        public static HtmlWebViewSource HtmlWebViewGiftsClearStyleOfDivImg(this WebViewSource webViewSource)
        {
            if (!(webViewSource is HtmlWebViewSource viewSource))
                return default;

            var regexClearStyle = new Regex(pattern);
            // Gifts variant: a white card background, and unlike the other card variant it sets no
            // 100% height.
            viewSource.Html = regexClearStyle.Replace(viewSource.Html, "<div class=\"div_img\" style=\" font-family: " + FontFamily + "; background-color: white; box-shadow: 0px 0px 2px 0px #D3D3D3; border-radius: 20px; margin-bottom: 10px; padding: 10px; word-wrap: break-word; \">")
                                             .Replace("<style type=\"text/css\">", "<style type=\"text/css\"> @import url(" + URLFontFamily + ");");

            return viewSource;
        }

        /// <summary>
        /// Wraps the advertisement in a full page. A transparent spacer paragraph as tall as the
        /// splash card pushes the content down: a height of 250 gives "height: 250px", and the
        /// advertisement follows below it.
        /// </summary>
        public static string HtmlWebViewSourceModifyAdvertisement(double _splashCardHeight, string _receivedAdvertisementHtml)
        {
            return "<html><head><link href=" + URLFontFamily + " rel='stylesheet'>" + string.Format("</head><body style=\" font-family: {0}; padding: 0px 12px 0px 12px;\"><p style=\"background-color: transparent; margin: 0px; height: {1}px; width: 100 % \"></p>{2}</body></html>", FontFamily, _splashCardHeight, _receivedAdvertisementHtml);
        }
    }
}

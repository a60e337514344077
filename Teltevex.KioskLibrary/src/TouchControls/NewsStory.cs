/*
 * Builds one news story from an RSS item node by walking its child elements and reading the title,
 * description and publication date. The title has its line breaks flattened and its entities
 * decoded. The description is decoded and then passed through ParseDesc, which strips markup,
 * turns br tags into line breaks and loads the first img src through ImageCache as Image. When no
 * image is found, ParseDesc falls back to a shared bitmap embedded beside the class. DecodeXml
 * handles named and numeric entities, and runs both before and after the markup is stripped.
 */
using System;
using System.Text;
using System.Xml;
using Teltevex.Client.GUI;
using Teltevex.Client;
using System.Drawing;

namespace Teltevex.KioskLibrary.TouchControls
{
    class NewsStory
    {
        public NewsStory(XmlNode NewNews)
        {
            // The fallback bitmap is static, so it is loaded from the embedded resource only once
            // and then shared by every story.
            if (NewsImage == null) { NewsImage = new Bitmap(typeof(NewsStory), "News.png"); }
            for (XmlNode Node = NewNews.FirstChild; Node != null; Node = Node.NextSibling)
            {
                // Element names are matched case-insensitively, and any other children are
                // ignored.
                switch (Node.Name.ToLower())
                {
                    case "title":
                        // CR is dropped and LF becomes a space, then one pass halves runs of
                        // spaces; for example, four spaces become two, not one.
                        Title = DecodeXml(Node.InnerText.Replace("\r", "").Replace("\n", " ").Replace("  ", " "));
                        break;
                    case "description":
                        // Decoded before stripping so that escaped markup such as "&lt;br /&gt;"
                        // becomes real tags that ParseDesc can remove.
                        Description = ParseDesc(DecodeXml(Node.InnerText));
                        break;
                    case "pubdate":
                        try { 
                            string Date = Node.InnerText.ToLower();
                            // A trailing space plus three letters, such as a zone name, is cut off
                            // so only the date and time are parsed, read as GMT and shown in local
                            // time. If parsing fails, PubDate keeps its default value.
                            if (Date != null && Date.Length > 4 && Char.IsLetter(Date[Date.Length - 1])
                                && Char.IsLetter(Date[Date.Length - 2]) && Char.IsLetter(Date[Date.Length - 3]) && Date[Date.Length - 4] == ' ')
                            {
                                Date = Date.Substring(0, Date.Length - 4);
                            }
                            PubDate = DateTime.Parse(Date, null, System.Globalization.DateTimeStyles.AssumeUniversal);
                        }
                        catch { }
                        break;

                }
            }
        }
        private static Bitmap NewsImage = null;

        public string Title = null;
        public string Description;
        /// <summary>
        /// Stays at the default DateTime value when pubDate is missing or cannot be parsed.
        /// </summary>
        public DateTime PubDate;
        /// <summary>
        /// Filled by ParseDesc; after parsing it holds either the first image found or the shared
        /// fallback.
        /// </summary>
        private Bitmap MyImage = null;
        public Bitmap Image
        {
            get { return MyImage; }
        }

        /// <summary>
        /// This will parse the rss description and remove all of the html that is within it
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        private string ParseDesc(string Value)
        {
            // A character scanner: InTag is set between '<' and '>', InValue inside a quoted
            // attribute so that brackets in quotes don't end the tag, and CurTag collects the tag
            // name up to its first space.
            char C;
            bool InTag = false;
            bool InValue = false;
            bool InClose = false;
            int Pos = 0;
            int ImgPos = 0;
            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            string CurTag = null;
            for (int Index = 0; Index < Value.Length; Index++)
            {
                C = Value[Index];
                if (C == '<' && !InValue)
                {
                    InTag = true;
                    CurTag = null;
                    InClose = false;
                }
                else if (C == '>' && !InValue)
                {
                    // The '>' itself is dropped and replaced by one separator space, unless the
                    // output already ends in a space, so text from adjacent elements doesn't run
                    // together.
                    InTag = false;
                    // A tag with no space in it, such as <br> or <br/>, is named only here.
                    if (CurTag != null && (CurTag.ToLower() == "br" || CurTag.ToLower() == "br/") && Value[Index - CurTag.Length - 1] == '<')
                    {
                        Result.Append(" \n ");
                    }
                    if (Result.Length > 0 && Result[Result.Length - 1] != ' ')
                    {
                        Result.Append(' ');
                    }
                }
                else if (C == '"' && InTag)
                {
                    // Quotes toggle InValue only inside a tag and are not copied; quotes in plain
                    // text fall through and are kept.
                    InValue = !InValue;
                }
                else
                {
                    if (InTag && !InClose)
                    {
                        // At the first space the tag name is complete, so tags that have
                        // attributes are handled here rather than at '>'.
                        if (C == ' ')
                        {
                            if (CurTag != null)
                            {
                                switch (CurTag.ToLower())
                                {
                                    case "br":
                                        // A br with attributes, such as "<br class=x>", is turned
                                        // into a line break here.
                                        Result.Append(" \n ");
                                        break;
                                    case "img":
                                        // Only the first image becomes the story's image; later
                                        // img tags are stripped without loading.
                                        if (MyImage == null)
                                        {
                                            // Quoted form: the value starts 6 characters after
                                            // Pos, just past ` src="`, and ends at the next quote.
                                            Pos = Value.IndexOf(" src=\"", Index);
                                            if (Pos > -1)
                                            {
                                                ImgPos = Value.IndexOf("\"", Pos + 7);
                                                if (ImgPos > -1)
                                                {
                                                    string Src = Value.Substring(Pos + 6, ImgPos - Pos - 6);
                                                    MyImage = ImageCache.GetImageFromUrl(Src, true, true);
                                                }
                                            }
                                            else
                                            {
                                                // Unquoted form: the value starts 5 characters past
                                                // " src=" and ends at the next space or '>'.
                                                Pos = Value.IndexOf(" src=", Index);
                                                if (Pos > -1)
                                                {
                                                    ImgPos = Value.IndexOfAny(new char[] { ' ', '>' }, Pos + 6);
                                                    if (ImgPos > -1)
                                                    {
                                                        string Src = Value.Substring(Pos + 5, ImgPos - Pos - 5);
                                                        MyImage = ImageCache.GetImageFromUrl(Src, true, true);
                                                    }
                                                }
                                            }
                                        }
                                        break;

                                }
                            }
                        }
                        else
                        {
                            CurTag += C;
                        }
                    }
                    // Text outside tags and quoted values is kept, with LF turned into a space and
                    // CR dropped.
                    if (!InValue && !InTag)
                    {
                        if (C == '\n') { Result.Append(' '); }
                        else if (C != '\r' && C != '\n') { Result.Append(C); }
                    }
                }
            }
            // A second decode resolves entities that were escaped twice, for example "&amp;amp;"
            // becomes "&amp;" in the first pass and "&" here. A "<" produced here stays as text
            // and is not treated as a tag.
            Value = DecodeXml(Result.ToString());
            if (MyImage == null) { MyImage = NewsImage; }
            return Value.Trim();
        }
        /// <summary>
        /// Replaces the listed named entities case-insensitively, and "&amp;#" decimal or "&amp;#x" hex
        /// forms as a single char (for example "&amp;#38;" gives '&amp;'). Unknown entities are kept
        /// verbatim.
        /// An '&amp;' with no ';' after it is appended unchanged at the end.
        /// </summary>
        private string DecodeXml(string Value)
        {
            char C;
            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            bool InEntity = false;
            string EntName = null;
            for (int Index = 0; Index < Value.Length; Index++)
            {
                C = Value[Index];
                // From '&' until ';', every character, including another '&', is collected into
                // EntName rather than output.
                if (!InEntity && C == '&')
                {
                    InEntity = true;
                    EntName = "&";
                }
                else if (C == ';' && InEntity)
                {
                    EntName += ";";
                    InEntity = false;
                    switch (EntName.ToLower())
                    {
                        case "&quot;":
                            Result.Append("\"");
                            break;
                        case "&apos;":
                            Result.Append("'");
                            break;
                        case "&lt;":
                            Result.Append("<");
                            break;
                        case "&gt;":
                            Result.Append(">");
                            break;
                        case "&amp;":
                            Result.Append("&");
                            break;
                        case "&bull;":
                            Result.Append("·");
                            break;
                        case "&nbsp;":
                            Result.Append(" ");
                            break;
                        default:
                            // Numeric form: "&#65;" gives the digits "65". For hex, "&#x41;" gives
                            // "41", which is parsed as hex to 65. Either way the result is 'A'.
                            if (EntName.Length > 3 && EntName[1] == '#')
                            {
                                int IntPart = Tools.ToInt(EntName.Substring(2, EntName.Length - 3));
                                if (EntName[2] == 'x' || EntName[2] == 'X')
                                {
                                    int.TryParse(EntName.Substring(3, EntName.Length - 4), System.Globalization.NumberStyles.AllowHexSpecifier, null, out IntPart);
                                }
                                Result.Append(((char)IntPart).ToString());
                            }
                            else
                            {
                                Result.Append(EntName);
                            }
                            break;

                    }
                }
                else if (InEntity)
                {
                    EntName += C;
                }
                else if (!InEntity)
                {
                    Result.Append(C);
                }
            }
            if (InEntity) { Result.Append(EntName); }
            return Result.ToString();
        }

    }
}

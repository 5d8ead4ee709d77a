/*
 * Static helpers for copying a header collection onto an HttpWebRequest and cutting substrings out
 * of HTML or URLs between marker strings. They also fetch XML through
 * HTTPOperations.Instance.RequestSource and pull element text or attributes from it, read byte
 * ranges and lengths from files and over HTTP, and turn duration, size and byte data into numbers
 * or text. Most helpers report success as a Boolean, return results through ref parameters and
 * turn exceptions into false. SetHeadersToWebRequest, GetByteSequenceFromHttp, ParseSec and the
 * converters let exceptions reach the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ValriNo;
using GlobalSettings;

namespace ValriNo
{
public static class Misc
{
    #region HTTP request


    /// <summary>
    /// HttpWebRequest rejects restricted headers such as Accept, Host or User-Agent through its
    /// Headers indexer, so those names go to their typed properties and every other name goes
    /// through Headers. The match is case-sensitive, so a name like "user-agent" falls to the
    /// default branch. Bad Content-Length or date text throws, and nothing here catches it.
    /// </summary>
    public static void SetHeadersToWebRequest(HttpWebRequest request, WebHeaderCollection collection)
    {
        foreach (String headerName in collection)
        {
            switch (headerName)
            {
                case "Accept":
                    request.Accept = collection[headerName];
                    break;
                case "Connection":
                    request.Connection = collection[headerName];
                    break;
                case "Content-Length":
                    request.ContentLength = Int64.Parse(collection[headerName]);
                    break;
                case "Content-Type":
                    request.ContentType = collection[headerName];
                    break;
                case "Date":
                    request.Date = DateTime.Parse(collection[headerName]);
                    break;
                case "Expect":
                    request.Expect = collection[headerName];
                    break;
                case "Host":
                    request.Host = collection[headerName];
                    break;
                case "If-Modified-Since":
                    request.IfModifiedSince = DateTime.Parse(collection[headerName]);
                    break;
                case "Referer":
                    request.Referer = collection[headerName];
                    break;
                case "Transfer-Encoding":
                    request.TransferEncoding = collection[headerName];
                    break;
                case "User-Agent":
                    request.UserAgent = collection[headerName];
                    break;
                case "Range":
                    SetRange(request, collection[headerName]);
                    break;
                default:
                    request.Headers[headerName] = collection[headerName];
                    break;
            }
        }
    }

    /// <summary>
    /// Parses "unit=spec,spec,…" and adds one range per spec to the same request. Example:
    /// "bytes=0-499,1000-,-200" calls AddRange("bytes",0,499), then AddRange("bytes",1000) for 1000
    /// to the end, then AddRange("bytes",-200) for the last 200 bytes.
    /// </summary>
    private static void SetRange(HttpWebRequest request, String value)
    {
        // A value without '=' or a part without '-' makes Substring throw
        // ArgumentOutOfRangeException, and a non-numeric bound makes Int64.Parse throw. Either
        // exception reaches the caller.
        var eq = value.IndexOf('=');
        var unit = value.Substring(0, eq).Trim();
        foreach (var part in value.Substring(eq + 1).Split(','))
        {
            var dash = part.IndexOf('-');
            var from = part.Substring(0, dash).Trim();
            var to = part.Substring(dash + 1).Trim();
            // An empty start means a suffix range, and the negated length asks AddRange for the
            // last N units.
            if (from.Length == 0)
                request.AddRange(unit, -Int64.Parse(to));
            else if (to.Length == 0)
                request.AddRange(unit, Int64.Parse(from));
            else
                request.AddRange(unit, Int64.Parse(from), Int64.Parse(to));
        }
    }

    #endregion








    #region Parse HTML page with regular expressions

    /// <summary>
    /// Finds the first startExpr, then the first finalExpr after it, and returns the text strictly
    /// between them with finalExprPos at the start of finalExpr. Example: "a&lt;b&gt;X&lt;/b&gt;"
    /// with "&lt;b&gt;" and "&lt;/b&gt;" gives "X" and 5. A null startExpr returns the prefix
    /// before the first finalExpr. A null finalExpr returns everything after startExpr and leaves
    /// finalExprPos alone. A missing marker gives false with htmlElement null. An empty document,
    /// or an exception such as both markers null, gives false with htmlElement unchanged.
    /// </summary>
    public static Boolean GetHtmlElement(String htmlDoc, String startExpr, String finalExpr, ref string htmlElement, ref int finalExprPos)
    {
        try
        {
            // i slides over candidate start positions. When startExpr is null the inner loop
            // always returns, so only the first pass runs.
            for (int i = 0; i < htmlDoc.Length; i++)
            {
                if (startExpr == null)
                {
                    for (int j = 0; j < htmlDoc.Length; j++)
                    {
                        // Once finalExpr can no longer fit at j it cannot occur, so the search
                        // ends with false.
                        if (j + finalExpr.Length <= htmlDoc.Length)
                        {
                            if (htmlDoc.Substring(j, finalExpr.Length).Equals(finalExpr))
                            {
                                htmlElement = htmlDoc.Substring(0, j);
                                finalExprPos = j;
                                return true;
                            }
                        }
                        else
                        {
                            htmlElement = null;
                            return false;
                        }
                    }
                }
                else if (i + startExpr.Length <= htmlDoc.Length)
                {
                    if (htmlDoc.Substring(i, startExpr.Length).Equals(startExpr))
                    {
                        if (finalExpr == null)
                        {
                            htmlElement = htmlDoc.Substring(i + startExpr.Length,
                                                            htmlDoc.Length - i - startExpr.Length);
                            return true;
                        }

                        // The end search starts right after startExpr, so the two markers never
                        // overlap.
                        for (int j = i + startExpr.Length; j < htmlDoc.Length; j++)
                        {
                            if (j + finalExpr.Length <= htmlDoc.Length)
                            {
                                if (htmlDoc.Substring(j, finalExpr.Length).Equals(finalExpr))
                                {
                                    htmlElement = htmlDoc.Substring(i + startExpr.Length,
                                                                    j - i - startExpr.Length);
                                    finalExprPos = j;
                                    return true;
                                }
                            }
                            else
                            {
                                htmlElement = null;
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    htmlElement = null;
                    return false;
                }
            }
        }
        catch (Exception e)
        {
            return false;
        }
        return false;
    }


    /// <summary>
    /// This overload and the next call the addPos form, with addPos 0 here, and discard
    /// finalExprPos.
    /// </summary>
    public static Boolean GetHtmlElement(String htmlDoc, String startExpr, String finalExpr, ref string htmlElement)
    {
        //Dummy variable
        int finalExprPos = 0;
        return GetHtmlElement(htmlDoc, startExpr, finalExpr, 0, ref htmlElement, ref finalExprPos);
    }

    public static Boolean GetHtmlElement(String htmlDoc, String startExpr, String finalExpr, int addPos, ref string htmlElement)
    {
        //Dummy variable
        int finalExprPos = 0;
        return GetHtmlElement(htmlDoc, startExpr, finalExpr, addPos, ref htmlElement, ref finalExprPos);
    }

    /// <summary>
    /// Same search as the overload without addPos, but the result runs addPos characters past the
    /// start of finalExpr, so addPos equal to finalExpr.Length keeps the terminator. The fit test
    /// includes addPos, so scanning stops once fewer than finalExpr.Length + addPos characters
    /// remain from j. Example: "a&lt;b&gt;X&lt;/b&gt;yyyy" with "&lt;b&gt;", "&lt;/b&gt;" and
    /// addPos 4 gives "X&lt;/b&gt;". A null finalExpr ignores addPos.
    /// </summary>
    public static Boolean GetHtmlElement(String htmlDoc, String startExpr, String finalExpr, int addPos, ref string htmlElement, ref int finalExprPos)
    {
        try
        {
            for (int i = 0; i < htmlDoc.Length; i++)
            {
                if (startExpr == null)
                {
                    for (int j = 0; j < htmlDoc.Length; j++)
                    {
                        if (j + finalExpr.Length + addPos <= htmlDoc.Length)
                        {
                            if (htmlDoc.Substring(j, finalExpr.Length).Equals(finalExpr))
                            {
                                htmlElement = htmlDoc.Substring(0, j + addPos);
                                finalExprPos = j;
                                return true;
                            }
                        }
                        else
                        {
                            htmlElement = null;
                            return false;
                        }
                    }
                }
                else if (i + startExpr.Length <= htmlDoc.Length)
                {
                    if (htmlDoc.Substring(i, startExpr.Length).Equals(startExpr))
                    {
                        if (finalExpr == null)
                        {
                            htmlElement = htmlDoc.Substring(i + startExpr.Length,
                                                            htmlDoc.Length - i - startExpr.Length);
                            return true;
                        }

                        for (int j = i + startExpr.Length; j < htmlDoc.Length; j++)
                        {
                            if (j + finalExpr.Length + addPos <= htmlDoc.Length)
                            {
                                if (htmlDoc.Substring(j, finalExpr.Length).Equals(finalExpr))
                                {
                                    htmlElement = htmlDoc.Substring(i + startExpr.Length,
                                                                    j - i - startExpr.Length + addPos);
                                    finalExprPos = j;
                                    return true;
                                }
                            }
                            else
                            {
                                htmlElement = null;
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    htmlElement = null;
                    return false;
                }
            }
        }
        catch (Exception e)
        {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Treats the last character of expression as an end marker, the one before it as the expected
    /// text, and the rest as a start marker, so "abc" gives start "a", expected "b" and end "c". It
    /// then checks only the first "a" and the next "c": "aXc abc" yields false because the text
    /// between is "X". The return value equals isExist, except that an exception such as an
    /// expression shorter than two characters returns false and leaves isExist unchanged.
    /// </summary>
    public static Boolean IsExpressionExist(String htmlDocument, String expression, ref Boolean isExist)
    {
        if (htmlDocument == null || expression == null)
        {
            isExist = false;
            return false;
        }

        try
        {
            String buffer = null;
            var isGet = GetHtmlElement(htmlDocument, expression.Substring(0, expression.Length - 2),
                                                     expression.Substring(expression.Length - 1), ref buffer);


            if (!isGet)
            {
                isExist = false;
                return isGet;
            }

            if (!(buffer.Equals(expression.Substring(expression.Length - 2, 1))))
            {
                isExist = false;
                return false;
            }

            isExist = true;
        }
        catch
        {
            return false;
        }


        return true;
    }

    #endregion Parse HTML page with regular expressions

    #region Parse XML

    /// <summary>
    /// Downloads xmlUrl and requires exactly one element named tagName. Those of its attributes
    /// whose names appear in attributeList go into a new valueTable as name → value. Returns true
    /// only when every listed name was found, so a duplicate in attributeList gives false.
    /// Download, parse and other errors return false, and by then valueTable may already have been
    /// replaced.
    /// </summary>
    public static Boolean ParseXml(String xmlUrl, String tagName, List<String> attributeList, ref Hashtable valueTable)
    {
        if (xmlUrl == null || tagName == null || attributeList == null || attributeList.Count == 0)
        {
            return false;
        }

        try
        {
            valueTable = new Hashtable();
            var src = HTTPOperations.Instance.RequestSource(xmlUrl);
            var sr = new StringReader(src);
            XmlDocument myXmlDoc = new XmlDocument();
            // A null XmlResolver stops XmlDocument from fetching external DTDs or entities named
            // by the downloaded text.
            myXmlDoc.XmlResolver = null;


            myXmlDoc.Load(sr);

            XmlNodeList nodes = myXmlDoc.GetElementsByTagName(tagName);

            if (nodes.Count == 0)
            {
                return false;
            }

            // Zero or several matching elements both fail, so only a unique element is read.
            if (nodes.Count != 1)
            {
                return false;
            }

            XmlAttributeCollection attributes = nodes[0].Attributes;

            if (attributes == null || attributes.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < attributes.Count; i++)
            {
                // An element cannot repeat an attribute name, so after the break each Add uses a
                // new key.
                for (int j = 0; j < attributeList.Count; j++)
                {
                    if (attributes[i].Name.Equals(attributeList[j]))
                    {
                        valueTable.Add(attributeList[j], attributes[i].Value);
                        break;
                    }
                }
            }
        }
        catch
        {
            return false;
        }

        if (!(valueTable == null || valueTable.Count == 0))
        {
            return (attributeList.Count == valueTable.Count);
        }

        return false;
    }


    /// <summary>
    /// For each name in nodeArr, stores the InnerText of the first element with that tag. The table
    /// is created only when null, so entries passed in stay. Because the result needs exactly
    /// nodeArr.Count entries, a pre-filled table, a repeated name (Add throws) or a missing tag
    /// gives false. Entries added before a failure remain in the table.
    /// </summary>
    public static Boolean ParseXmlValues(String xmlUrl, List<String> nodeArr, ref Hashtable valueTable)
    {
        if (xmlUrl == null || nodeArr == null || nodeArr.Count == 0)
        {
            return false;
        }

        try
        {
            var src = HTTPOperations.Instance.RequestSource(xmlUrl);
            // Only spaces and tabs before the XML declaration are removed, since Load rejects text
            // ahead of it. Line breaks are not trimmed.
            src = src.TrimStart(new char[] { ' ', '\t' });
            var sr = new StringReader(src);

            XmlDocument myXmlDoc = new XmlDocument();
            myXmlDoc.XmlResolver = null;


            myXmlDoc.Load(sr);


            for (int i = 0; i < nodeArr.Count; i++)
            {
                XmlNodeList nodes = myXmlDoc.GetElementsByTagName(nodeArr[i]);

                if (nodes.Count == 0)
                {
                    return false;
                }

                if (valueTable == null)
                {
                    valueTable = new Hashtable();
                }

                valueTable.Add(nodeArr[i], nodes[0].InnerText);
            }
        }
        catch
        {
            return false;
        }

        if (!(valueTable == null || valueTable.Count == 0))
        {
            return (nodeArr.Count == valueTable.Count);
        }

        return false;
    }


    /// <summary>
    /// Like the overload above, but nodeNumList[i] picks the zero-based occurrence of nodeArr[i],
    /// so {"item"} with {2} reads the third item. An index at or past the match count gives false.
    /// A null or shorter nodeNumList throws inside the try and also gives false. No leading
    /// whitespace is trimmed here.
    /// </summary>
    public static Boolean ParseXmlValues(String xmlUrl, List<String> nodeArr, List<int> nodeNumList, ref Hashtable valueTable)
    {
        if (xmlUrl == null || nodeArr == null || nodeArr.Count == 0)
        {
            return false;
        }

        try
        {
            var src = HTTPOperations.Instance.RequestSource(xmlUrl);
            var sr = new StringReader(src);

            XmlDocument myXmlDoc = new XmlDocument();
            myXmlDoc.XmlResolver = null;


            myXmlDoc.Load(sr);


            for (int i = 0; i < nodeArr.Count; i++)
            {
                XmlNodeList nodes = myXmlDoc.GetElementsByTagName(nodeArr[i]);

                if (nodes.Count <= nodeNumList[i])
                {
                    return false;
                }

                if (valueTable == null)
                {
                    valueTable = new Hashtable();
                }

                valueTable.Add(nodeArr[i], nodes[nodeNumList[i]].InnerText);
            }
        }
        catch
        {
            return false;
        }

        if (!(valueTable == null || valueTable.Count == 0))
        {
            return (nodeArr.Count == valueTable.Count);
        }

        return false;
    }

    #endregion Parse XML


    #region Signature

    /// <summary>
    /// Copies the keyLength characters after the first startExpr into key, so "?v=abcd12&amp;x"
    /// with "v=" and 4 gives "abcd". Also returns true when startExpr is absent, leaving key
    /// unchanged. Returns false for null inputs or when fewer than keyLength characters follow,
    /// because Substring then throws. The strict &lt; means a startExpr ending at the last
    /// character is not matched.
    /// </summary>
    public static Boolean ParseVideoKey(String videoUrl, String startExpr, int keyLength, ref String key)
    {
        if (videoUrl == null || startExpr == null)
        {
            return false;
        }

        try
        {
            for (int i = 0; i < videoUrl.Length; i++)
            {
                if (i + startExpr.Length < videoUrl.Length)
                {
                    if (videoUrl.Substring(i, startExpr.Length).Equals(startExpr))
                    {
                        key = videoUrl.Substring(i + startExpr.Length, keyLength);
                        break;
                    }
                }
            }
        }
        catch
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// The same marker search as GetHtmlElement, but with strict &lt; fit tests, so a marker ending
    /// exactly at the end of videoUrl is not found. "?id=abc&amp;x" with "id=" and "&amp;" gives
    /// "abc", but "?id=abc&amp;" returns false with key null. A null finalExpr returns everything
    /// after startExpr.
    /// </summary>
    public static Boolean ParseVideoKey(String videoUrl, String startExpr, String finalExpr, ref String key)
    {
        if (videoUrl == null || startExpr == null)
        {
            return false;
        }

        try
        {
            for (int i = 0; i < videoUrl.Length; i++)
            {
                if (i + startExpr.Length < videoUrl.Length)
                {
                    if (videoUrl.Substring(i, startExpr.Length).Equals(startExpr))
                    {
                        if (finalExpr != null)
                        {
                            for (int j = i + startExpr.Length; j < videoUrl.Length; j++)
                            {
                                if (j + finalExpr.Length < videoUrl.Length)
                                {
                                    if (videoUrl.Substring(j, finalExpr.Length).Equals(finalExpr))
                                    {
                                        key = videoUrl.Substring(i + startExpr.Length,
                                                                        j - i - startExpr.Length);
                                        return true;
                                    }
                                }
                                else
                                {
                                    key = null;
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            key = videoUrl.Substring(i + startExpr.Length);
                            return true;
                        }
                    }
                }
                else
                {
                    key = null;
                    return false;
                }
            }
        }
        catch
        {
            return false;
        }
        return false;
    }


    #endregion Signature

    #region File length


    /// <summary>
    /// Reads bytes from startPos up to but not including finalPos, so 0 and 4 give bytes 0–3.
    /// Requires startPos &lt; finalPos and both positions below the file length, so a finalPos
    /// equal to the length is rejected. The file is opened with FileShare.Read, so other readers
    /// may open it meanwhile. Any exception sets byteSeq to null and returns false.
    /// </summary>
    public static Boolean GetByteSequenceFromFile(String filePath, int startPos, int finalPos, ref byte[] byteSeq)
    {
        if ((filePath == null) || (filePath.Length <= 0))
        {
            return false;
        }
        if (startPos >= finalPos)
        {
            return false;
        }

        try
        {
            byteSeq = null;
            var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            long length = stream.Length;

            if ((startPos >= length) || (finalPos >= length))
            {
                stream.Close();
                return false;
            }

            stream.Seek(startPos, SeekOrigin.Begin);
            byteSeq = new byte[finalPos - startPos];
            stream.Read(byteSeq, 0, (finalPos - startPos));
            stream.Close();

            if (byteSeq == null || byteSeq.Length <= 0)
            {
                return false;
            }
        }
        catch
        {
            byteSeq = null;
            return false;
        }


        return true;
    }



    /// <summary>
    /// Requests the range startPos–finalPos and reads finalPos - startPos bytes with
    /// BinaryReader.ReadBytes, which returns fewer if the stream ends first. Returns true when at
    /// least one byte arrived. There is no try block, so request and network errors reach the
    /// caller.
    /// </summary>
    public static Boolean GetByteSequenceFromHttp(String fileUrl, int startPos, int finalPos, ref byte[] byteSeq)
    {
        if (startPos >= finalPos)
        {
            return false;
        }

        var myHttpWebRequest = HttpGen.Instance().CreateRequest(fileUrl);
        myHttpWebRequest.AddRange(startPos, finalPos);
        myHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
        // Timeout is in milliseconds, so this is roughly 27.8 hours.
        myHttpWebRequest.Timeout = 99999000;

        var myHttpWebResponse = HttpGen.Instance().GetResponse(myHttpWebRequest);

        var myReceiveStream = myHttpWebResponse.GetResponseStream();
        var myBinaryReader = new BinaryReader(myReceiveStream);

        byteSeq = myBinaryReader.ReadBytes(finalPos - startPos);
        myHttpWebResponse.Close();
        myBinaryReader.Close();


        return (byteSeq != null && byteSeq.Length > 0);
    }




    /// <summary>
    /// Takes the length from the response's Content-Length without reading the body.
    /// HttpWebResponse reports -1 when that header is missing, and -1 or 0 give false. Exceptions
    /// set length to 0 and return false.
    /// </summary>
    public static Boolean GetFileLengthFromHttp(String fileUrl, ref long length)
    {
        if ((fileUrl == null) || (fileUrl.Length <= 0))
        {
            return false;
        }

        try
        {
            var myHttpWebRequest = HttpGen.Instance().CreateRequest(fileUrl);
            myHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            myHttpWebRequest.Timeout = 99999000;

            var myHttpWebResponse = HttpGen.Instance().GetResponse(myHttpWebRequest);


            length = myHttpWebResponse.ContentLength;
            myHttpWebResponse.Close();
            return (length > 0);
        }
        catch
        {
            length = 0;
            return false;
        }
    }

    #endregion File length

    #region Duration

    /// <summary>
    /// Finds h:m:s anywhere in the text, else m:s, else treats the whole text as whole seconds.
    /// Examples: "Length 1:02:03" gives 3723, "4:05" gives 245 and "90" gives 90. Unparsable text
    /// gives 0. A null string makes Regex.Match throw.
    /// </summary>
    public static Int64 TotalSeconds(String durString)
    {
        Int64 totalSeconds = 0;

        var match = Regex.Match(durString, "(\\d+:\\d+:\\d+)");
        if (!match.Success)
        {
            match = Regex.Match(durString, "(\\d+:\\d+)");
            if (match.Success)
            {
                // "4:05" becomes "00:4:05" and parses as 4 minutes 5 seconds. A minute part above
                // 59, as in "75:00", fails the TimeSpan parse below and yields 0.
                durString = "00:" + match.Groups[1];
            }
            else
            {
                // A bare integer is taken as seconds and, being nonzero, skips the TimeSpan step
                // below.
                if (!Int64.TryParse(durString, out totalSeconds))
                {
                    totalSeconds = 0;
                }
            }
        }
        else
        {
            durString = match.Groups[1].ToString();
        }

        // Zero here means no integer was taken from the text, or the integer was 0, so the
        // TimeSpan parse decides the result.
        if (totalSeconds == 0)
        {
            TimeSpan span;
            if (TimeSpan.TryParse(durString, out span))
            {
                totalSeconds = (long)span.TotalSeconds;
            }
            else
            {
                totalSeconds = 0;
            }
        }

        return totalSeconds;
    }

    /// <summary>
    /// Converts string like '666 min 6 sec' or '2 sec' to string like '666' o '2'
    /// </summary>
    /// <param name="dur"></param>
    /// <returns>Was convertion successfull?</returns>
    public static Boolean ParseSec(ref String dur)
    {
        Int64 totalSeconds = 0;
        // Both markers carry a leading space. The minutes are all text before " min", and the
        // seconds run from one character after " min" up to " sec". Trace: "5 min 6 sec" gives 5 ×
        // 60 = 300 plus 6, so dur becomes "306". "5 min" alone gives "300".
        if (dur.Contains("min"))
        {
            //youporn
            for (int i = 0; i < dur.Length; i++)
            {
                if (i + " min".Length <= dur.Length && dur.Substring(i, " min".Length).Equals(" min"))
                {
                    // Convert.ToInt64 is not guarded, so any non-numeric text before " min" throws
                    // FormatException to the caller.
                    totalSeconds += Convert.ToInt64(dur.Substring(0, i)) * 60;

                    for (int j = i + " min".Length; j < dur.Length; j++)
                    {
                        if ((j + " sec".Length <= dur.Length) && (dur.Substring(j, " sec".Length).Equals(" sec")))
                        {
                            totalSeconds += Convert.ToInt64(dur.Substring(i + " min".Length + 1,
                                                                         j - (i + " min".Length + 1)));
                        }
                    }
                }
            }
        }
        else
        {
            //xvideos
            var splittedDur = dur.Split(' ');
            // Only text that splits into exactly "N sec" is accepted, and N is returned without
            // checking that it is numeric.
            if ((2 == splittedDur.Length) && (splittedDur[1].Equals("sec")))
            {
                dur = splittedDur[0];
                return true;
            }
        }

        // A zero total, from "min" without " min" or from "0 min", returns false and leaves dur
        // unchanged.
        if (0 == totalSeconds)
        {
            return false;
        }

        dur = Convert.ToString(totalSeconds);
        return true;
    }

    #endregion Duration

    #region File size

    /// <summary>
    /// The size number must begin sizeText, and a comma is read as the decimal point. Example: "1,5 Mb"
    /// gives 1.5 × 1048576 = 1572864, and "12 Kb" gives 12288. The unit test is case-sensitive and
    /// checks "Mb" before "Kb".
    /// </summary>
    public static Double TotalBytes(String sizeText)
    {
        double bytes = 0;
        var match = Regex.Match(sizeText, "^(\\d+(?:,\\d+)?)");
        // Without a leading number bytes stays 0, so the result is 0 whatever the unit.
        if (match.Success)
        {
            var strBytes = match.Groups[1].ToString().Replace(",", ".");

            bytes = Double.Parse(strBytes, System.Globalization.CultureInfo.InvariantCulture);
        }

        if (sizeText.Contains("Mb"))
        {
            bytes = bytes * 1024 * 1024;
        }
        else if (sizeText.Contains("Kb"))
        {
            bytes *= 1024;
        }

        return bytes;
    }

    #endregion File size


    #region StringConvert

    public static string ReEncode(Encoding fromEncoding, Encoding toEncoding, string text)
    {
        // Encodes text with fromEncoding, converts those bytes to toEncoding, then decodes the
        // result with fromEncoding again. The string is therefore toEncoding's output read as if
        // it were fromEncoding. Characters toEncoding cannot represent are replaced during
        // Convert.
        return fromEncoding.GetString(Encoding.Convert(fromEncoding, toEncoding,
                                                        fromEncoding.GetBytes(text)));
    }

    #endregion StringConvert

    #region Escape Uri String

    /// <summary>
    /// Turns each byte into an uppercase "%XX" escape, so {0x41, 0xE9} gives "%41%E9". An empty
    /// array returns null because result starts as null, and a null array throws.
    /// </summary>
    public static string EscapeByteArray(byte[] password1251)
    {
        string result = null;
        for (int i = 0; i < password1251.Length; i++)
        {
            result += Uri.HexEscape((char)password1251[i]);
        }
        return result;
    }

    #endregion Escape Uri String
}
}

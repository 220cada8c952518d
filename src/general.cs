/*
 * Helpers used across the app: random proxy IDs, opening a URL, fetching a page over HTTP with
 * retries, reading the assembly version and downloading a file to the temp folder. The two static
 * Random fields are the only shared state. Both getNEWpid overloads fill them, and RandomString
 * draws from lettersRandom, so it works only after one of those overloads has run.
 */
using System;
using System.Net;

namespace IEProxySwitch
{
    class general
    {
        /// <summary>
        /// Null until a getNEWpid call creates it; lettersRandom serves the letter groups and
        /// digitsRandom the number groups.
        /// </summary>
        private static Random lettersRandom = null;
        private static Random digitsRandom = null;


        /// <summary>
        /// Builds IDs like five letters, a number, four letters, a number, e.g.
        /// "qwxzt-48211-abcd-1032". The generators are made once and kept across calls, so calls
        /// within the same clock tick still return different IDs.
        /// </summary>
        public static string getNEWpid()
        {
            if (lettersRandom == null) lettersRandom = new Random();
            if (digitsRandom == null) digitsRandom = new Random();

            // Next's upper bound is exclusive, so each number group is 1000 to 99998, which is
            // four or five digits.
            int i1 = digitsRandom.Next(1000, 99999);
            String randomString = RandomString(5, true);

            int i2 = digitsRandom.Next(1000, 99999);
            String randomString2 = RandomString(4, true);
            return randomString + "-" + i1 + "-" + randomString2 + "-" + i2;
        }

        public static string getNEWpid(int i)
        {
            // At the same clock reading, each step of i moves the letter seed by 22 and the digit
            // seed by 23, e.g. for i 500 and 501. The int cast keeps only the low 32 bits of
            // Ticks, and the sum wraps rather than throws unless overflow checking is on.
            lettersRandom = new Random(i*22 + DateTime.Now.Millisecond+ (int)DateTime.Now.Ticks + DateTime.Now.Minute);
            digitsRandom = new Random(i * 23 + DateTime.Now.Millisecond +(int)DateTime.Now.Ticks + DateTime.Now.Minute);

            int i1 = digitsRandom.Next(1000, 99999);
            String randomString = RandomString(5, true);

            int i2 = digitsRandom.Next(1000, 99999);
            String randomString2 = RandomString(4, true);
            return randomString + "-" + i1 + "-" + randomString2 + "-" + i2;
        }

        /// <summary>
        /// Reads lettersRandom, so one of the getNEWpid overloads must have set it first. Values 65
        /// to 90 are the letters A to Z.
        /// </summary>
        static string RandomString(int size, bool lowerCase)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            char ch;
            for (int i = 0; i < size; i++)
            {
                // NextDouble lies in [0, 1), so 26 times it plus 65 lies in [65, 91) and Floor
                // yields 65 to 90; e.g. 0.5 gives 78, the letter N.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * lettersRandom.NextDouble() + 65)));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }

        /// <summary>
        /// Hands the URL to Process.Start; any failure is caught and dropped, so the caller learns
        /// nothing either way.
        /// </summary>
        public static void navigateToURLWebPage(string url) {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url));
            }
            catch
            { 
                
            }
        
        
        }

        /// <summary>
        /// Returns the body as text, or null when url does not parse, a request cannot be created,
        /// every try fails or reading the body fails. A numberOfTry of zero or less sends nothing
        /// and returns null.
        /// </summary>
        public static String getPageHTML(int timeoutSec, String url, int numberOfTry, int tryIntervalMilSec)
        {

            HttpWebRequest request;

            Uri uri;
            try
            {
                uri = new Uri(url);
            }
            catch (Exception)
            {

                return null;
            }

            HttpWebResponse response = null;
            
            bool gotResponse = false;
            for (int i = 0; i < numberOfTry; i++)
            {
                // A new request for each try, as a request that failed can't be sent again.
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(uri);
                }
                catch (System.Net.WebException)
                {
                    return null;
                
                }

                // timeoutSec is in seconds, e.g. 5 becomes 5000 ms, and bounds both the wait for
                // the response and each read of the body.
                request.Timeout = timeoutSec * 1000;
                request.MaximumAutomaticRedirections = 10;
                request.ReadWriteTimeout = timeoutSec * 1000;

                request.UserAgent = @"Mozilla/4.0 (compatible; MSIE 7.0b; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.40607; IEPS " + getAPPVersion().ToString() + ")";
                request.Headers.Add("IEPSVERSION", getAPPVersion().ToString());

                request.KeepAlive = false;

                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                    gotResponse = true;
                    break;
                }
                catch (WebException e)
                {
                    // e.Response is null when no response arrived, such as on a timeout; the empty
                    // catch absorbs that case.
                    try
                    {
                        // An error status comes with a response of its own.
                        e.Response.Close();
                    }
                    catch { 
                    }
                    // Sleeps after every failed try, the last one included, before giving up.
                    System.Threading.Thread.Sleep(tryIntervalMilSec);
                    continue;
                }
            }


            if (!gotResponse) return null;

            String html = "";
            try
            {
                
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                byte[] buf = new byte[8192];
                System.IO.Stream resStream = response.GetResponseStream();
                int count = 0;
                do
                {
                    count = resStream.Read(buf, 0, buf.Length);
                    if (count != 0)
                    {
                        // ASCII decoding turns every byte above 127 into '?', so only ASCII text
                        // comes back intact.
                        sb.Append(System.Text.Encoding.ASCII.GetString(buf, 0, count));
                    }
                }
                while (count > 0);

                html = sb.ToString();
            }
            catch
            {
                try
                {
                    response.Close();
                }
                catch {
                }
                return null;
            }
            
            try
            {
                response.Close();
            }
            catch { 
            }

            return html;
        }

        public static Version getAPPVersion() {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; 
        }

        public static String downloadWebURLToTempFile(String url)
        {

            // The file name is fixed, so each download overwrites the previous one and returns the
            // same path.
            String tempFileName = System.IO.Path.GetTempPath() + "xx-0093kdk3.png";
            try
            {

                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    webClient.DownloadFile(url, tempFileName);
                }

            }
            catch
            {
                return null;
            }

            return tempFileName;

        }


        /// <summary>
        /// Runs only when an instance is collected. It clears the shared generators, so the next
        /// getNEWpid() call creates fresh ones.
        /// </summary>
        ~general()
        {
            lettersRandom = null;
            digitsRandom = null;
        }
    }
}

/*
 * Talks to a license server over plain GET requests to activate, deactivate and validate a
 * license, and keeps the granted license in application settings. Activate sends the email,
 * transaction code, a hardware identifier and the software code, and on an XML success stores the
 * name, license id and registration code. Validate reads those stored values back and compares the
 * server's answer with a salted MD5 of the registration code; Deactivate clears them once the
 * server answers true. CpsSettings must be filled in before the service is constructed, because
 * the URLs are built in field initializers.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;

namespace CopyProtectSoftware
{
    /// <summary>
    /// Outcome of a service call: Result tells success, Description carries a message for the user.
    /// </summary>
    public class CpsServiceResult
    {
        public bool Result { get; set; }
        public string Description { get; set; }
    }

    public class CpsService : ICpsService
    {
        readonly string _urlDeactivate = $"{CpsSettings.LicenseUrl}/?deactivate=1";
        readonly string _urlActivate = $"{CpsSettings.LicenseUrl}/?activate=1";
        readonly string _validationUrl = $"{CpsSettings.LicenseUrl}?validate=1";
        readonly string _softwareCode = CpsSettings.SoftwareCode;

        /// <summary>
        /// Win32 check for a network connection; Validate uses it to decide between asking the
        /// server and checking locally.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        public CpsServiceResult Activate(string email, string transCode, string name)
        {
            var sys = string.Empty;
            var result = new CpsServiceResult();
            try
            {
                // Any failure reading the hardware identifier ends activation before a request is
                // made.
                sys = new HardwareHelper().GetHardwareId();
            }
            catch (Exception)
            {
                result.Result = false;
                result.Description = "There was an error retrieving computer identifier.  Please contact support";
                return result;
            }
            // The sys parameter carries the hashed hardware identifier from HardwareHelper.
            var data = $"{_urlActivate}&email={email}&trans={transCode}&sys={sys}&soft={_softwareCode}";


            string response;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(data);
                request.Method = "GET";
                // Turns off the Expect: 100-continue handshake for every request in the process,
                // since it is a global ServicePointManager setting.
                ServicePointManager.Expect100Continue = false;
                using (var resp = request.GetResponse())
                {
                    using (var stream = new StreamReader(resp.GetResponseStream()))
                    {
                        response = stream.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                result.Result = false;
                result.Description = "Error connecting to activation server";
                return result;

            }

            if (string.IsNullOrEmpty(response))
            {
                result.Result = false;
                result.Description = "Received empty response from server";
                return result;
            }
            
            // process response
            if (response.Contains("processresult"))
            {
                var xmlDoc = new XmlDocument();
                // Clearing XmlResolver stops the parser from fetching external resources named in
                // the response.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(response);
                // The result text is lowered before comparing, so True or TRUE also count as
                // success.
                var resultValue = xmlDoc.SelectSingleNode("/processresult/result").InnerText.ToLower();
                if (resultValue == "true")
                {
                    // Activation success
                    var licid = xmlDoc.SelectSingleNode("/processresult/id").InnerText;
                    var regcode = xmlDoc.SelectSingleNode("/processresult/license").InnerText;
                    // Save persists the three values that Validate later requires; all must be
                    // non-empty for validation to pass.
                    Properties.Settings.Default.fullname = name;
                    Properties.Settings.Default.licid = licid;
                    Properties.Settings.Default.regcode = regcode;
                    Properties.Settings.Default.Save();
                    result.Result = true;
                    result.Description = "License validated";
                }
                else
                {
                    result.Result = false;
                    result.Description = "No license found";
                }
            }
            else
            {
                result.Result = false;
                result.Description = "Error connecting to activation server";
            }
            return result;
        }

        public CpsServiceResult Deactivate()
        {
            // Sends the stored registration code and license id; the server must reply with
            // exactly the body true.
            var regcode = Properties.Settings.Default.regcode;
            var licid = Properties.Settings.Default.licid;
            var data = $"{_urlDeactivate}&lic={regcode}&id={licid}";
            var result = new CpsServiceResult();
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(data);
                request.Method = "GET";
                ServicePointManager.Expect100Continue = false;
                string response;
                using (var resp = request.GetResponse())
                {
                    using (var stream = new StreamReader(resp.GetResponseStream()))
                    {
                        response = stream.ReadToEnd();
                    }
                }
                // Any other reply leaves Result false with no Description, and the stored license
                // is kept.
                if (response == "true")
                {
                    Properties.Settings.Default.regcode = string.Empty;
                    Properties.Settings.Default.licid = string.Empty;
                    Properties.Settings.Default.fullname = string.Empty;
                    Properties.Settings.Default.Save();
                    result.Result = true;
                    result.Description = "Machine deactivated";
                }
            }
            catch (Exception)
            {
                result.Result = false;
                result.Description = "Error connecting to license server";
            }
            return result;
        }

        public CpsServiceResult Validate()
        {
            int x;
            var connetionState = InternetGetConnectedState(out x, 0);

            var response = string.Empty;

            var result = new CpsServiceResult();

            // upgrade settings in case we upgraded assembly
            if (string.IsNullOrEmpty(Properties.Settings.Default.regcode))
            {
                Properties.Settings.Default.Upgrade();
            }
            var regcode = Properties.Settings.Default.regcode;
            var fullname = Properties.Settings.Default.fullname;
            var licId = Properties.Settings.Default.licid;

            // All three stored values are needed; missing any one is reported as no license
            // without contacting the server.
            if (string.IsNullOrEmpty(regcode) || string.IsNullOrEmpty(fullname) || string.IsNullOrEmpty(licId))
            {
                result.Result = false;
                result.Description = "No valid license found";
                return result;
            }

            // The expected token is the lowercase MD5 hex of the registration code wrapped in
            // fixed prefix and suffix strings.
            var shd = "SALT_PREFIX_PLACEHOLDER" + regcode + "SALT_SUFFIX_PLACEHOLDER";
            var resul = Common.ComputeHashAsString(shd);

            if (connetionState)
            {
                // The server is expected to return that same token as the whole response body.
                var data = $"{_validationUrl}&lic={regcode}&id={licId}";

                try
                {                    
                    var request = (HttpWebRequest)WebRequest.Create(data);
                    request.Method = "GET";
                    ServicePointManager.Expect100Continue = false;
                    using (var resp = request.GetResponse())
                    {
                        using (var stream = new StreamReader(resp.GetResponseStream()))
                        {
                            response = stream.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {
                    result.Result = false;
                    result.Description = "Error connecting to validation server";
                    return result;
                }

            }
            else
            {

                // Offline, the stored registration code is salted and hashed locally in place of a
                // server answer.
                regcode = $"SALT_PREFIX_PLACEHOLDER{regcode}SALT_SUFFIX_PLACEHOLDER";
                regcode = Common.ComputeHashAsString(regcode);
                response = regcode;
            }
            // Comparison is exact and case-sensitive, so trailing whitespace or uppercase hex in
            // the response fails validation.
            if (response == resul)
            {
                result.Result = true;
                result.Description = $"Licensed and activated for {fullname}";
            }
            else
            {
                result.Result = false;
                result.Description = "No valid license found";
            }
            return result;

        }
    }
}

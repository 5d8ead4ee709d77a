/*
 * Reports whether the internet is reachable by requesting a fixed web page with a 5-second timeout
 * and default credentials; true only for an HTTP 200 response, false on any other status or
 * exception.
 */
using System;
using System.Net;

namespace VideoConverter.Tools
{
  public static class InternetChecker
  {
    static public bool CheckInternetConnection()
    {
      try
      {
        HttpWebRequest httpWebRequest = WebRequest.Create("http://www.facebook.com") as HttpWebRequest;
        httpWebRequest.Timeout = 5000;
        httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
        using (var tresponse = httpWebRequest.GetResponse())
        {
          HttpWebResponse response = tresponse as HttpWebResponse;
          return response.StatusCode == HttpStatusCode.OK;
        }
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}

/*
 * Checks UriChecker.GetFastestUri against one or two TestHttpServer instances: which candidate
 * wins, the length it reports through totalLength, the preference for a .7z twin and the error
 * when no candidate answers. Param builds the UriCheckerParam from the 7z flag and URI strings.
 */
using System;
using System.Collections.Generic;
using Albenor.Common.Update.Source;
using Xunit;

namespace Albenor.Common.Update.Tests
{
    public class UriCheckerTests
    {
        [Fact]
        public void FastestServerWinsWithItsLength()
        {
            // The slow server answers 500 ms late and the two sizes differ, so a totalLength of 20
            // shows the length came from the fast server.
            using (var slow = new TestHttpServer { Delay = 500 })
            using (var fast = new TestHttpServer())
            {
                slow.Files["X.zip"] = new byte[10];
                fast.Files["X.zip"] = new byte[20];
                long totalLength;

                Uri uri = UriChecker.GetFastestUri(Param(false, slow.Url + "X.zip", fast.Url + "X.zip"), out totalLength);

                Assert.Equal(fast.Url + "X.zip", uri.AbsoluteUri);
                Assert.Equal(20, totalLength);
            }
        }

        [Fact]
        public void SevenZipTwinIsPreferredAndZipIsTheFallback()
        {
            using (var http = new TestHttpServer())
            {
                http.Files["X.zip"] = new byte[1];
                http.Files["X.7z"] = new byte[1];
                http.Files["Y.zip"] = new byte[1];
                long totalLength;

                // With CheckFor7Zip, X.zip yields X.7z because that file exists too, while Y.zip
                // has no twin and stays.
                Assert.Equal(http.Url + "X.7z", UriChecker.GetFastestUri(Param(true, http.Url + "X.zip"), out totalLength).AbsoluteUri);
                Assert.Equal(http.Url + "Y.zip", UriChecker.GetFastestUri(Param(true, http.Url + "Y.zip"), out totalLength).AbsoluteUri);
            }
        }

        [Fact]
        public void NoReachableUriFails()
        {
            using (var http = new TestHttpServer())
            {
                long totalLength;
                // The first URI points at a free port with no listener, the second at a missing
                // file that answers 404.
                var param = Param(false, "http://127.0.0.1:" + TestHttpServer.FreePort() + "/X.zip", http.Url + "fehlt.zip");

                var exception = Assert.Throws<ApplicationException>(() => UriChecker.GetFastestUri(param, out totalLength));

                Assert.Equal("Es wurde keine Update-Datei gefunden.", exception.Message);
            }
        }

        private static UriCheckerParam Param(bool checkFor7Zip, params string[] uris)
        {
            var param = new UriCheckerParam();
            param.CheckFor7Zip = checkFor7Zip;
            param.UpdateUriList = new List<Uri>(Array.ConvertAll(uris, uri => new Uri(uri)));
            return param;
        }
    }
}

/*
 * Carries the update URI list, the proxy settings and two boolean options for a URI check.
 */
using System;
using System.Collections.Generic;

namespace Albenor.Common.Update.Source
{
    internal class UriCheckerParam
    {
        public IList<Uri> UpdateUriList { get; set; }

        public ProxyInfo ProxyInfo { get; set; }
        
        public bool CheckFor7Zip { get; set; }

        public bool NoCache { get; set; }
    }
}

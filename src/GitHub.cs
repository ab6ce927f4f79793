/*
 * The nested GithubRelease class gives a shape for release data read from JSON. Its underscored
 * lowercase names match the incoming keys, and each of its four values, prerelease included, is
 * held as a string.
 */
using HDT.Plugins.DataReaper.Logging;
using System.Web.Script.Serialization;

namespace HDT.Plugins.DataReaper
{
    public class GitHub
    {
        public class GithubRelease
        {
            public string html_url { get; set; }
            public string tag_name { get; set; }
            public string prerelease { get; set; }
            public string published_at { get; set; }
        }
    }
}

// Stand-in for UnityEngine.WWWForm (plain C#, no Unity): url-encoded fields in UTF-8.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>"a=1&amp;b=2", each name and value escaped as WWW.EscapeURL does but with "%20" for a space (as Unity's form data).</summary>
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WWW.Escape(f.Key, "%20")).Append('=').Append(WWW.Escape(f.Value, "%20"));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        /// <summary>A new dictionary on each call.</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}

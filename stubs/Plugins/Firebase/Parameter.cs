// Stand-in for Firebase Analytics' Parameter (plain C#, no Unity): a named event value.
using System.Globalization;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        public string Name { get; }
        public object Value { get; }

        public override string ToString()
        {
            return Name + "=" + (Value is double d ? d.ToString(CultureInfo.InvariantCulture) : Value?.ToString());
        }
    }
}

// Stand-in for the backend's ASObject: a string-keyed bag of event values.
using System.Collections.Generic;

public class ASObject : Dictionary<string, object>
{
    public override string ToString() => ServiceStandIns.Format(this);
}

// Stand-in for Cloud Connector (rows sent to a cloud spreadsheet): each created object is kept as a row
// of its sheet (Sheets, by object type) in the process and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class CloudConnectorCore
{
    /// <summary>Stand-in API: the rows created so far, by object type.</summary>
    public static readonly Dictionary<string, List<Dictionary<string, string>>> Sheets = new Dictionary<string, List<Dictionary<string, string>>>();

    public static void CreateObject(Dictionary<string, string> fields, string objTypeName, bool runtime)
    {
        if (!Sheets.TryGetValue(objTypeName, out List<Dictionary<string, string>> rows))
            Sheets[objTypeName] = rows = new List<Dictionary<string, string>>();
        rows.Add(new Dictionary<string, string>(fields));
        Debug.Log("CloudConnector: " + objTypeName + " row " + string.Join(", ", fields));
    }
}

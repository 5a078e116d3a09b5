/*
 * Holds a fixed build version string, set in the constructor and exposed read-only.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class VersionData
{
    private string _version;

    public VersionData()
    {
        this._version = "v1.1.119";
    }

    public string version
    {
        get
        {
            return this._version;
        }
    }
}

/// <summary>
/// Plain data for one language: names, code, hash, and translation-progress counts in Summary.
/// </summary>
public class Language
{
    public string langName;
    public string langCode;
    public string md5Hash;
    public Summary summary;
}

public class Summary
{
    public int countTotal;
    public int countTranslated;
    public float ratioTranslated;
}

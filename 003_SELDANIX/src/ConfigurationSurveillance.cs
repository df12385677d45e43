/// <summary>
/// Holds one monitoring switch: whether version checks must be exactly equal or only ordered.
/// </summary>
public class ConfigurationSurveillance
{
	public bool ComparaisonVersionStricte
	{
		get;
		set;
	}
}

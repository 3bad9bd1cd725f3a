// Where a rewarded ad was asked for, for the analytics of its request and response.
public class AdLoggingDetails
{
	public readonly string Location;
	public readonly string Resource;

	public AdLoggingDetails(string location = null, string resource = null)
	{
		Location = location;
		Resource = resource;
	}

	// The gift box an ad is watched for, and its id; no caller watches an ad for a box yet.
	public string BoxReference { get; private set; }
	public string BoxId { get; private set; }
}

namespace OtherUserInfo
{
	/// <summary>
	/// A friend on the social network, with their picture.
	/// </summary>
	public class SNSFriend
	{
		public string Name;
		public bool IsSilhouette;
		public string PictureURL;

		public SNSFriend(string name, bool isSilhouette, string pictureURL)
		{
			Name = name;
			IsSilhouette = isSilhouette;
			PictureURL = pictureURL;
		}
	}
}

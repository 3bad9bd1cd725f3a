using System.IO;
using UnityEngine;

// The local player's avatar picture: the one fetched from the sign-in platform is kept on disk for later runs; without one, the default avatar.
public static class UserAvatar
{
	private static Sprite avatar;

	public static Sprite DefaultAvatar { get; set; }

	public static Sprite Avatar
	{
		get
		{
			if (avatar == null && File.Exists(AvatarPath))
			{
				var texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(AvatarPath));
				avatar = texture.SpriteFromTexture2D();
			}
			return avatar != null ? avatar : DefaultAvatar;
		}
	}

	public static void WriteUserAvatarToDisk(Texture2D texture)
	{
		File.WriteAllBytes(AvatarPath, texture.EncodeToPNG());
		avatar = texture.SpriteFromTexture2D();
		EventManager.Trigger(EventKeys.AvatarUpdate);
	}

	private static string AvatarPath { get { return Path.Combine(Application.persistentDataPath, "user_avatar.png"); } }
}

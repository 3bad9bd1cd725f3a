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
				avatar = SpriteOf(texture);
			}
			return avatar != null ? avatar : DefaultAvatar;
		}
	}

	public static void WriteUserAvatarToDisk(Texture2D texture)
	{
		File.WriteAllBytes(AvatarPath, texture.EncodeToPNG());
		avatar = SpriteOf(texture);
		EventManager.Trigger(EventKeys.AvatarUpdate);
	}

	private static string AvatarPath { get { return Path.Combine(Application.persistentDataPath, "user_avatar.png"); } }

	private static Sprite SpriteOf(Texture2D texture)
	{
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}
}

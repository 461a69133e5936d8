/*
 * Writes and reads a binary save on top of SaveBase, holding a version number, rumble, sound and
 * music volumes, the leaderboard username, achievements, language, fullscreen and difficulty. Most
 * of these values are pulled from and pushed into engine singletons rather than stored here. Read
 * must consume fields in exactly the order and types Write produced them.
 */
using System.IO;

using Microsoft.Xna.Framework;

using Paris.Engine.Save;
using Paris.Engine.Context;
using Paris.Engine.Scene;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.System.Achievements;
using Paris.System.Input;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.System.Localisation;

namespace Paris.Game
{
	public class SaveGame : SaveBase
	{
		public const int SAVEGAME_CURRENTVERSION = 1;

		/// <summary>
		/// Difficulty defaults to 1 and is carried through the save unchanged.
		/// </summary>
		public int m_iVersion = SAVEGAME_CURRENTVERSION;
		public int m_difficulty = 1;

		public SaveGame()
		{
			Reset();
		}

		public void Reset()
		{
		}

		public override void Write(BinaryWriter i_writer)
		{
			base.Write(i_writer);

			i_writer.Write(m_iVersion);

			// ----- Options -----------------------------------------------------
			i_writer.Write(InputManager.Singleton.AllowRumble);

			i_writer.Write(AudioManager.Singleton.SoundVolume);
			i_writer.Write(AudioManager.Singleton.MusicVolume);

			// The username is written only when a leaderboard manager exists. Read applies the
			// same test, so the stream lines up only if that presence matches at both times.
			if (LeaderboardManagerBase.Singleton != null)
			{
				i_writer.Write(LeaderboardManagerBase.Singleton.Username);
			}

			AchievementManager.Singleton.Save(i_writer);

			// Localisation
			i_writer.Write(LocManager.Singleton.CurrentLanguage);

			// Render
			i_writer.Write(Renderer.Singleton.Fullscreen);

			// Difficulty
			i_writer.Write(m_difficulty);
		}
		public override void Read(BinaryReader i_reader)
		{
			base.Read(i_reader);

			// The stored version is read but never branched on, and it is replaced with the
			// current version at the end.
			m_iVersion = i_reader.ReadInt32();

			// ----- Options -----------------------------------------------------
			InputManager.Singleton.AllowRumble = i_reader.ReadBoolean();
            
			AudioManager.Singleton.SoundVolume = i_reader.ReadSingle();
			AudioManager.Singleton.MusicVolume = i_reader.ReadSingle();

			if (LeaderboardManagerBase.Singleton != null)
			{
				LeaderboardManagerBase.Singleton.Username = i_reader.ReadString();
			}

			AchievementManager.Singleton.Load(i_reader);

			// Localisation
			LocManager.Singleton.CurrentLanguage = i_reader.ReadInt32();

			// Render
			bool bFullscreen = i_reader.ReadBoolean();
			// Fullscreen is assigned only when it differs, so a matching saved value causes no
			// display mode change.
			if (bFullscreen != Renderer.Singleton.Fullscreen)
			{
				Renderer.Singleton.Fullscreen = bFullscreen;
			}

			// Difficulty
			m_difficulty = i_reader.ReadInt32();

			// Set file version to the latest version
			m_iVersion = SAVEGAME_CURRENTVERSION;
		}
	}
}

/*
 * Lazily created shared instance that forwards GUI audio events to whatever IGuiAudioProvider is
 * assigned, dropping them while none is set.
 */
namespace TalmeTia.Management
{
	public class GuiAudioInterface : IGuiAudioProvider
	{
		private static GuiAudioInterface instance { get; set; }
		public static GuiAudioInterface Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new GuiAudioInterface();
				}
				return instance;
			}
		}

		public void SendEvent(GuiAudioEvent audioEvent)
		{
			if(AudioProvider != null)
			{
				AudioProvider.SendEvent(audioEvent);
			}
		}

		public IGuiAudioProvider AudioProvider { get; set; }
	}
}

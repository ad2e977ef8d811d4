/*
 * An element that runs its Command when a touch is released over it. It takes a touch that starts
 * on it, and also fires on a release alone, as in a scrolling list whose controller takes the start.
 */
using System;
using TalmeTia.Common;
using TalmeTia.Loaders;
using TalmeTia.Management;

namespace TalmeTia.Elements
{
	[Serializable]
	public class Button : UIElement
	{
		public static readonly DependencyProperty CommandProperty
			= DependencyProperty.Register("Command", typeof(Action<UIElement>), typeof(Button));

		public Action<UIElement> Command
		{
			get { return (Action<UIElement>)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public void SetCommandFromString(String str)
		{
			XamlStringParseHelpers.ParseBinding(str, this, CommandProperty);
		}

		public override bool OnTouchDown(Touch touch)
		{
			return true;
		}

		public override bool OnTouchUp(Touch touch, bool touchOver)
		{
			if (touchOver && Command != null)
			{
				GuiAudioInterface.Instance.SendEvent(GuiAudioEvent.GUI_MenuForwards);
				Command(this);
			}
			return true;
		}
	}
}

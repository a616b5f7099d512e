/*
 * Label that acts as a hover-highlighted button: when the pointer enters, the text takes the
 * mouse-over colour and the cursor becomes a hand; when it leaves, the leave colour and default
 * cursor return, both through UpdateColor.
 */
namespace twitchtv_channel_watcher
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class ButtonLabel : Label
	{
		public ButtonLabel()
		{
			_MouseEnterEvent += (o, e) =>
			{
				UpdateColor(true);
				Cursor = Cursors.Hand;
			};
			_MouseLeaveEvent += (o, e) =>
			{
				UpdateColor(false);
				Cursor = Cursors.Default;
			};
			// The handlers added just above make mouseover non-null, so MouseEnter is always wired
			// here; the lambda reads the event when raised, so subscribers added later also run.
			if (mouseover != null)
			{
				MouseEnter += (o, e) =>
				{
					mouseover(this, EventArgs.Empty);
				};
			}
			if (mouseleave != null)
			{
				MouseLeave += (o, e) =>
				{
					mouseleave(this, EventArgs.Empty);
				};
			}
		}

		public Color _MouseOverColor
		{
			get { return mouseOverColor; }
			set
			{
				mouseOverColor = value;
				// Either colour setter shows the leave colour, even while the pointer is over the
				// label.
				UpdateColor(false);
			}
		}
		public Color _MouseLeaveColor
		{
			get { return mouseLeaveColor; }
			set
			{
				mouseLeaveColor = value;
				UpdateColor(false);
			}
		}
		public void UpdateColor(bool over)
		{
			if (over)
				ForeColor = mouseOverColor;
			else
				ForeColor = mouseLeaveColor;
		}

		private Color mouseLeaveColor = new Color();
		private Color mouseOverColor = new Color();

		private event EventHandler mouseover;
		public event EventHandler _MouseEnterEvent
		{
			add { mouseover += value; }
			remove { mouseover -= value; }
		}

		private event EventHandler mouseleave;
		public event EventHandler _MouseLeaveEvent
		{
			add { mouseleave += value; }
			remove { mouseleave -= value; }
		}

	}
}

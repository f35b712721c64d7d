/*
 * A MonthCalendar that sets a 12-pixel Tahoma font when it is built. The constructor that takes a
 * container also adds the calendar to that container, so the container's disposal covers it too.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	public class BackupCalendar : MonthCalendar
	{
		private System.ComponentModel.Container components = null;

		public BackupCalendar(IContainer container)
		{
			// Required for Windows.Forms Class Composition Designer support
			container.Add(this);
			InitializeComponent();
		}

		public BackupCalendar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Pixel, (( System.Byte )( 204 )));
			components = new System.ComponentModel.Container();
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
	}
}

/*
 * Tracks a demo's remaining play time in a per-machine registry value. CheckExpirationTime loads
 * the count, or writes a starting 60 when reading fails. A one-minute timer lowers the count and
 * writes it back. Once the count goes negative, each tick shows AboutForm when UniverseForm's
 * aboutShown is zero, and cancelling that dialog forces the application to exit.
 */
namespace UniverseConquest2
{
	using System;
	using System.Windows.Forms;
	using Microsoft.Win32;

	public class ExpirationManager
	{
		private System.Windows.Forms.Timer expTimer = new System.Windows.Forms.Timer();
		private string reg_key="Software\\SellaVex\\UC2";
		private int minutesLeft;
		private bool demoVersion;
		private bool expired;

		public ExpirationManager(bool dv)
		{
			expTimer.Interval = 60000;    // updated every ONE MINUTE
			expTimer.Enabled = true;
			expTimer.Tick += new EventHandler(expTimer_Tick);
			demoVersion = dv;
		}

		public void expTimer_Tick(object sender, EventArgs e)
		{
			// Non-demo builds ignore every tick, so the registry value stays untouched.
			if(demoVersion==false)
				return;
			if(sender == expTimer)
			{
				minutesLeft--;
				RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(reg_key);
				key.SetValue("minutesLeft", minutesLeft);
				key.Close();
				// From 60, the 61st tick brings the count to -1 and shows the dialog, which then
				// recurs every minute while aboutShown stays zero.
				if(minutesLeft<0)
				{	
					if(UniverseForm.GetInstance().aboutShown==0)
					{
				  	AboutForm ab = new AboutForm();
				  	if(ab.ShowDialog()==DialogResult.Cancel)
				  	{
				    	UniverseForm.GetInstance().ForceExit();
				  	}
					}
				}	
			}
		}

		public int CheckExpirationTime()
		{
			// A missing key or value throws here, so the catch seeds the count.
			try
	  	{
	    	RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_key);
	    	minutesLeft = (int)(key1.GetValue("minutesLeft"));
	    	key1.Close();
	  	}
	  	catch(Exception)
	  	{
	    	RegistryKey key2 = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(reg_key);
	    	key2.SetValue("minutesLeft",60);   //Initially one hour
	    	minutesLeft = 60;
	    	key2.Close();
	  	}
			// Any negative count is reported as -1, while zero still counts as time left.
			if(minutesLeft<0)
				return -1;
			else
				return minutesLeft;
		}

		public bool IsDemoVersion()
		{
			return demoVersion;
		}

		public int GetMinutesLeft()
		{
			return minutesLeft;
		}

		public bool IsExpired()
		{
			return expired;
		}

	}
}

/*
 * Builds a Windows Forms system tray icon with a one-item context menu whose Exit entry disposes
 * the icon. The icon exists only after MakeTrayIcon runs. It creates a component container that
 * owns the NotifyIcon, so disposing the form also releases the icon. The double-click handler and
 * Cleanup do nothing.
 */
using System.Windows.Forms;
using System;

public class TrayIcon : Form 
{

	private NotifyIcon notifyIcon1;
	private ContextMenu contextMenu1;
	private MenuItem menuItem1;
	private System.ComponentModel.IContainer components;	// Required designer variable.

	public void MakeTrayIcon() 
	{		
		components = new System.ComponentModel.Container();
		this.contextMenu1 = new System.Windows.Forms.ContextMenu();
		this.menuItem1 = new System.Windows.Forms.MenuItem();

		// Initialize contextMenu1
		this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.menuItem1});
		// Initialize menuItem1
		this.menuItem1.Index = 0;
		// The ampersand makes x the access key, so the item reads Exit.
		this.menuItem1.Text = "E&xit";
		this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
		// Create the NotifyIcon.
		this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
		this.notifyIcon1.ContextMenu = this.contextMenu1;
		this.notifyIcon1.Text = "Unity Tray Icon Test";
		this.notifyIcon1.Visible = true;
		this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
	}
	public void Cleanup() {
	}

	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	private void notifyIcon1_DoubleClick(object Sender, EventArgs e) {
	}
	private void menuItem1_Click(object Sender, EventArgs e) {
		// Remove the tray icon.
		notifyIcon1.Dispose();
	}
}

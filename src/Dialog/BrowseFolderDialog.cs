/*
 * Shows a modal tree of remote folders fetched through a BoxConnector and lets the user pick one.
 * The tree loads lazily: loading the form starts a timer, and its first tick builds the root node
 * and walks the preset path to reselect it. Each expansion replaces a node's children with the
 * connector's subfolders. Each selection stores the node's path in a field, which the Folder
 * property falls back to once the tree has lost its selection.
 */
using System;
using System.Windows.Forms;
using GALRANIA.Common;
using CB_Box.Box;

namespace TalneVel.Dialog
{
	public class BrowseFolderDialog : Form
	{
		/// <summary>
		/// Reading gives the path of the node selected last, also once the dialog has closed, or
		/// empty if nothing was selected. Setting only presets the path that is restored when the
		/// dialog loads.
		/// </summary>
		internal string Folder
		{
			get
			{
				if (null != lstFolders.SelectedNode)
				{
					return ((CB_Box.Box.Folder)lstFolders.SelectedNode.Tag).Path;
				}
				return m_SelectedFolder;
			}
			set { m_Folder = value; }
		}

		internal BrowseFolderDialog(BoxConnector connector)
		{
			m_Connector = connector;
			InitializeComponent();
		}

		private void BrowseFolderDialog_Load(object sender, EventArgs e)
		{
			// Load only arms the timer, so the connector calls run on a later tick of the message
			// loop rather than inside Load itself.
			timerLoad.Enabled = true;
		}

		private void timerLoad_Tick(object sender, EventArgs e)
		{
			// Disabling the timer first makes the tick run only once per load.
			timerLoad.Enabled = false;

			using (new WaitCursor(this))
			{
				// The current size becomes the minimum, so the user can enlarge the dialog but
				// never shrink it below its starting size.
				MinimumSize = new System.Drawing.Size(Size.Width, Size.Height);

				lstFolders.Nodes.Clear();
				var rootNode = new TreeNode(m_Connector.MainFolder.Name) { Tag = m_Connector.MainFolder };
				lstFolders.Nodes.Add(rootNode);
				if (0 != m_Connector.GetFolders((CB_Box.Box.Folder)rootNode.Tag).Length)
				{
					// The empty placeholder gives the root an expand box; Expand then raises
					// BeforeExpand, which swaps it for the real subfolders.
					rootNode.Nodes.Add(new TreeNode(""));
					rootNode.Expand();
				}

				TreeNode currentNode = null;
				try
				{
					// Example: for "Root/A/B", the first segment must equal the root's name, "A"
					// is matched among the loaded children, and so on; the walk stops at the first
					// unmatched segment, leaving the deepest match selected. If no path was
					// preset, Split throws and the empty catch leaves just the root shown.
					foreach (var subFolderName in m_Folder.Split(new[] { '/' }))
					{
						if (null == currentNode)
						{
							if (((CB_Box.Box.Folder)rootNode.Tag).Name != subFolderName)
							{
								break;
							}
							currentNode = rootNode;
						}
						else
						{
							var found = false;
							foreach (TreeNode node in currentNode.Nodes)
							{
								if (((CB_Box.Box.Folder)node.Tag).Name == subFolderName)
								{
									currentNode = node;
									found = true;
									break;
								}
							}
							if (!found)
							{
								break;
							}
						}
						lstFolders.SelectedNode = currentNode;
						lstFolders.Update();
						// Expanding loads this node's children so the next segment has something
						// to match against.
						currentNode.Expand();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private void lstFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			using (new WaitCursor(this))
			{
				// Clearing drops the placeholder and any earlier listing, so every expansion
				// fetches the subfolders again.
				e.Node.Nodes.Clear();
				foreach (var folder in m_Connector.GetFolders((CB_Box.Box.Folder)e.Node.Tag))
				{
					var node = new TreeNode(folder.Name) { Tag = folder };
					e.Node.Nodes.Add(node);
					// Every child gets a placeholder, so it shows an expand box until it is first
					// expanded, even if it has no subfolders.
					node.Nodes.Add(new TreeNode(""));
				}
			}
		}

		private void lstFolders_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Kept here: under Mono the tree loses its selection with its window when the dialog closes.
			m_SelectedFolder = ((CB_Box.Box.Folder)e.Node.Tag).Path;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			btnOK = new Button();
			btnCancel = new Button();
			timerLoad = new Timer(components);
			lstFolders = new TreeView();
			SuspendLayout();
			// 
			// btnOK
			// 
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new System.Drawing.Point(138, 385);
			btnOK.Name = "btnOK";
			btnOK.Size = new System.Drawing.Size(75, 23);
			btnOK.TabIndex = 1;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(219, 385);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 2;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			// 
			// timerLoad
			// 
			timerLoad.Tick += new EventHandler(timerLoad_Tick);
			// 
			// lstFolders
			// 
			lstFolders.Location = new System.Drawing.Point(12, 12);
			lstFolders.Name = "lstFolders";
			lstFolders.Size = new System.Drawing.Size(282, 361);
			lstFolders.TabIndex = 0;
			lstFolders.BeforeExpand += new TreeViewCancelEventHandler(lstFolders_BeforeExpand);
			lstFolders.AfterSelect += new TreeViewEventHandler(lstFolders_AfterSelect);
			// 
			// BrowseFolderDialog
			// 
			AcceptButton = btnOK;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(306, 420);
			Controls.Add(lstFolders);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "BrowseFolderDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Select the Destination Folder";
			Load += new EventHandler(BrowseFolderDialog_Load);
			ResumeLayout(false);
		}

		readonly BoxConnector m_Connector;
		private string m_Folder;
		private string m_SelectedFolder = string.Empty;

		private System.ComponentModel.IContainer components;
		private Button btnOK;
		private Button btnCancel;
		private Timer timerLoad;
		private TreeView lstFolders;
	}
}

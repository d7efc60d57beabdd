/*
 * A TreeView that can show or hide itself by sliding its docked edge, and can swap node images
 * when nodes expand or collapse. m_realSize holds the full width (left or right dock) or height
 * (top or bottom dock), refreshed on DockChanged and before each slide. SetVisibleWithTransition
 * works out a step size and delay, then starts a thread whose ResizeThread loop grows or shrinks
 * the control through ResizeControl, which marshals each change onto the UI thread.
 * ExpandCollapseHandler sets the open or close image, or cancels the action when those images
 * cannot be used.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Extended
{
	public class TreeViewExtended : TreeView
	{

		TreeViewTransition m_transition;
		private int m_realSize = 0;
		private int m_speed = 0;
		private int m_multTime = 1;
		private int m_openImageKey = 0;
		private int m_closeImageKey = 0;
		private bool m_isResizing = false;
		/// <summary>
		/// When true, expanding or collapsing needs an image list holding both keys;
		/// RecalculateRealSize clears it when Dock is None.
		/// </summary>
		public bool ExpandCollapseImages = false;

		public TreeViewExtended()
		{
			using (TreeView tmp = new TreeView()) { }

			this.m_transition = TreeViewTransition.None;
			this.m_speed = this.Width;

			this.DoubleBuffered = true;

			// Fill and None docking leave m_realSize at 0.
			if ((this.Dock == DockStyle.Left) || (this.Dock == DockStyle.Right)) this.m_realSize = this.Width;
			if ((this.Dock == DockStyle.Top) || (this.Dock == DockStyle.Bottom)) this.m_realSize = this.Height;

			this.BeforeCollapse += new TreeViewCancelEventHandler(this.ExpandCollapseHandler);
			this.BeforeExpand += new TreeViewCancelEventHandler(this.ExpandCollapseHandler);
			this.DockChanged += new EventHandler(this.RecalculateRealSize);
		}

		public TreeViewTransition Transition
		{
			get
			{
				return this.m_transition;
			}
			set
			{
				this.m_transition = value;
			}
		}
		public int OpenImageKey
		{
			get
			{
				return this.m_openImageKey;
			}
			set
			{
				// Only negative indexes are rejected here; the upper bound is checked against the
				// image list at expand time.
				if (value < 0) throw new IndexOutOfRangeException("The image index is out of range of image list");
				this.m_openImageKey = value;
			}
		}
		public int CloseImageKey
		{
			get
			{
				return this.m_closeImageKey;
			}
			set
			{
				if (value < 0) throw new IndexOutOfRangeException("The image index is out of range of image list");
				this.m_closeImageKey = value;
			}
		}

		public void SetVisibleWithTransition(bool _visible,int time)
		{
			switch (this.m_transition)
			{
				case TreeViewTransition.None:
					this.Visible = _visible;
					this.m_speed = 0;
					break;

				case TreeViewTransition.Slide:
					this.RecalculateRealSize(null, null);

					if ((time > 0) && (this.m_realSize > 0))
					{
						// Fill docking gives a zero width, so the loop ends after one pass with a
						// step of 0, and ResizeThread stops at once.
						float ancho;
						if (this.Dock != DockStyle.Fill)
							ancho = this.m_realSize;
						else ancho = 0;
						float speed = ancho / time;

						// Multiplies the per-millisecond rate by 10 until it rounds to a non-zero
						// step, counting the passes in m_multTime. For 200 pixels over 1000 ms,
						// 0.2 becomes 2 after one pass, giving 2-pixel steps every 10 ms.
						this.m_multTime = 0;
						do
						{
							speed = speed * 10;
							this.m_multTime++;
						} while ((Convert.ToInt32(speed) == 0) && (ancho > 0));
						this.m_speed = Convert.ToInt32(speed);
					}

					// With no duration or no known size, the whole size moves in one step.
					if ((time == 0) || (this.m_realSize == 0))
					{
						this.m_speed = this.m_realSize;
					}

					Thread tmpThread = new Thread(new ParameterizedThreadStart(this.ResizeThread));
					tmpThread.Name = "HiloArbol";
					tmpThread.Start(_visible);
					break;
			}
		}

		private void ResizeControl(object _value)
		{
			// Invoke is synchronous, so each resize step finishes on the UI thread before the
			// worker sleeps.
			if (this.InvokeRequired)
			{
				this.Invoke(new ResizeDelegate(this.ResizeControl), new object[] { _value });
			}
			else
			{
				// Slot 0 is a size increment clamped to between 0 and m_realSize, slot 1 an
				// absolute size, and slot 2 the Visible flag, which is applied first.
				object[] value = (object[])_value;
				if (value[2] != null) this.Visible = (bool)value[2];

				if (value[0] != null)
				{
					int increment = (int)value[0];
					if ((this.Dock == DockStyle.Left) || (this.Dock == DockStyle.Right))
					{
						this.Width += increment;
						if (increment > 0)
						{
							if (this.Width > this.m_realSize) this.Width = this.m_realSize;

						}
						if ((increment < 0) && (this.Width < 0)) this.Width = 0;
					}
					if ((this.Dock == DockStyle.Top) || (this.Dock == DockStyle.Bottom))
					{
						this.Height += increment;
						if (increment > 0)
						{
							if (this.Height > this.m_realSize) this.Height = this.m_realSize;

						}
						if ((increment < 0) && (this.Height < 0)) this.Height = 0;
					}
				}

				if (value[1] != null)
				{
					if ((this.Dock == DockStyle.Left) || (this.Dock == DockStyle.Right)) this.Width = (int)value[1];
					if ((this.Dock == DockStyle.Top) || (this.Dock == DockStyle.Bottom)) this.Height = (int)value[1];
				}
			}
		}
		private void ResizeThread(object _value)
		{
			bool visible = (bool)_value;
			// Hiding shrinks from m_realSize with a negative step; showing grows from 0.
			int increment = this.m_speed;
			int inic;
			if (!visible)
			{
				increment = -increment;
				inic = this.m_realSize;
			}
			else
			{
				inic = 0;
			}

			int size = inic;
			int toSetSize;

			if (!visible)
				toSetSize = this.m_realSize;
			else toSetSize = 0;

			double tmpMult = Math.Pow(10, this.m_multTime);

			this.m_isResizing = true;

			// Sets the starting size and makes the control visible so the slide itself can be
			// seen.
			this.ResizeControl(new object[] { null, toSetSize, true });

			while (true)
			{
				this.ResizeControl(new object[] { increment, null, null });
				size = increment + size;

				// Stops on a zero step or once the running size passes either end.
				if ((increment == 0) || ((increment > 0) && (size >= this.m_realSize)) || ((increment < 0) && (size <= 0))) break;
				Thread.Sleep((int)tmpMult);
			}

			this.m_isResizing = false;

			if (visible) this.Invalidate();

			// Restores the full size and applies the final visibility, so a hidden tree keeps its
			// full size for the next show.
			this.ResizeControl(new object[] { this.m_realSize, null, visible });
		}

		public bool FixNodeIcons()
		{
			// Walks the root nodes and sets each one's image and selected image to the open or
			// close key according to IsExpanded. Returns false when there are no nodes or the
			// feature is off.
			bool ok = false;
			if ((this.Nodes.Count > 0) && this.ExpandCollapseImages)
			{
				for (int i = this.Nodes.Count - 1; i >= 0; i--)
				{
					if ((this.Nodes[i].Level == 0) || (this.Nodes[i].Nodes.Count > 0))
					{
						int imageIndex;
						if (this.Nodes[i].IsExpanded)
						{
							imageIndex = this.m_openImageKey;
						}
						else
						{
							imageIndex = this.m_closeImageKey;
						}
						this.Nodes[i].ImageIndex = imageIndex;
						this.Nodes[i].SelectedImageIndex = imageIndex;
						ok = true;
					}
				}
			}
			return ok;
		}
		private void ExpandCollapseHandler(object sender, TreeViewCancelEventArgs e)
		{
			// With the feature on, expand and collapse are cancelled unless an image list holds
			// both keys; only ImageIndex is changed.
			if (this.ExpandCollapseImages)
			{
				if (this.ImageList == null)
				{
					e.Cancel = true;
				}
				else
				{
					if ((this.m_openImageKey >= 0) && (this.m_openImageKey < this.ImageList.Images.Count))
					{
						if ((this.m_closeImageKey >= 0) && (this.m_closeImageKey < this.ImageList.Images.Count))
						{
							if (e.Action == TreeViewAction.Expand) e.Node.ImageIndex = this.m_openImageKey;
							if (e.Action == TreeViewAction.Collapse) e.Node.ImageIndex = this.m_closeImageKey;
						}
						else
						{
							e.Cancel = true;
						}
					}
					else e.Cancel = true;
				}
			}
		}

		private void RecalculateRealSize(object sender, EventArgs e)
		{
			// Fill docking leaves m_realSize at its previous value.
			if ((this.Dock == DockStyle.Left) || (this.Dock == DockStyle.Right)) this.m_realSize = this.Width;
			if ((this.Dock == DockStyle.Top) || (this.Dock == DockStyle.Bottom)) this.m_realSize = this.Height;
			if (this.Dock == DockStyle.None) this.ExpandCollapseImages = false;

		}
	}
}

/*
 * Lists the two transition modes that TreeViewExtended.Transition accepts: None or Slide.
 */
namespace Extended
{
	public enum TreeViewTransition
	{
		None,
		Slide
	}
}

/*
 * Declares a delegate that takes one untyped value and returns nothing.
 */
namespace Extended
{
	public delegate void ResizeDelegate(object _value);
}

/*
 * Holds a value of type T together with a display name.
 */
namespace HotFolder {
	public class EnumValue<T> {
		public T Value { get; set; }
		public string Name { get; set; }
	}
}

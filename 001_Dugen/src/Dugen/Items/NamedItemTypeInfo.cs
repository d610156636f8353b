/*
 * An item type filter entry that names one specific item.
 */
namespace Dugen.Items {
	public class NamedItemTypeInfo : ItemTypeInfo {
		public string itemName;

		public NamedItemTypeInfo(string name) {
			itemName = name;
		}
	}
}

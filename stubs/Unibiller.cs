// Stand-in for the Unibill store: nothing is bought. Only a test may set a purchase.
using System.Collections.Generic;

public static class Unibiller {

	internal static Dictionary<string, int> purchases = new Dictionary<string, int>();

	public static int GetPurchaseCount (string item) {
		return purchases.TryGetValue(item, out var count) ? count : 0;
	}
}

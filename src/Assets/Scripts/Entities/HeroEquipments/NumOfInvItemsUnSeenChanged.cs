// Raised by HeroItemInventory with the number of items the player has not looked at yet.
public delegate void NumOfInvItemsUnSeenChanged(int numUnSeen);

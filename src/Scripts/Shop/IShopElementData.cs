/*
 * Read-only description of one shop entry: what kind and item it is, its texts and image,
 * experience, build time, up to two costs each with its resource and icon, and a resource reward
 * with its text colour.
 */
using UnityEngine;

public interface IShopElementData
{
	ESHOP_TYPE_ELEMNT getType();
	TID getTID();
	string getName();
	string getDescription();
	Sprite getImage();
	bool needShow();
	ICommonModel getCommonModel();
	int getExp();

	string getTimeBuiltStr(bool withSpaces = false);
	double getTimeBuilt();

	float getCost();
	EResource getCostResource();
	Sprite getCostResourceImage();
	string getCostResourceText();
	float getCost2();
	EResource getCostResource2();
	Sprite getCostResourceImage2();

	int getReward();
	Color getRewardTextColor();
	EResource getResourceReward();
	Sprite getResourceRewardImage();
}

/*
 * Returns the first payout row whose inclusive RankFrom..RankTo range contains rank. A rank
 * outside every range falls back to the last row.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HonorPayoutModel : BaseModel<HonorPayoutModel>
{
	public string Name;
	public int RankFrom;
	public int RankTo;
	public int HonorPayout;
	public int ClanHonorPayout;
	public int ClanIndividualHonorPayout;

	public HonorPayoutModel ()
	{
	}

	public static HonorPayoutModel getHonorPayout(int rank)
	{
		List<HonorPayoutModel> honorPayouts = getAllExcelRows();

		for(int i = 0; i < honorPayouts.Count; i++)
		{
			if((rank >= honorPayouts[i].RankFrom) && (rank <= honorPayouts[i].RankTo))
			{
				return honorPayouts[i];
			}
		}
		return honorPayouts[honorPayouts.Count-1];
	}
}

/*
 * Mirrors five level achievements from Google Play Games into a local cache and reports them as
 * complete once the main player's level is high enough. The constructor fills the cache first and
 * then checks the player's level; the check reads that cache, so the order matters. If the player
 * data is not loaded yet, the level check is rescheduled by name on GoogleSDKManager ten seconds
 * later. Reports go through Unity's Social API, and the result only goes to the debug log.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames; 

public class AchievementManager
{	
	/// <summary>
	/// Keyed by the achievement id string; each value holds the step counts and unlock state read
	/// when the cache was built.
	/// </summary>
	private Dictionary<string, AchievementInfo> _achievements;
	public AchievementManager(){
		initAchievement();
		checkAllAchievement();
	}
	
	/// <summary>
	/// Rebuilds the cache from a new dictionary on each call, so calling it again replaces old
	/// entries instead of hitting a duplicate-key error from Add.
	/// </summary>
	public void initAchievement(){
		_achievements = new Dictionary<string, AchievementInfo>();
		GooglePlayGames.BasicApi.Achievement googleAchievement = PlayGamesPlatform.Instance.GetAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_2>");
		AchievementInfo achievement = new AchievementInfo();
		achievement.current = googleAchievement.CurrentSteps;
		achievement.max = googleAchievement.TotalSteps;
		achievement.isUnlock = googleAchievement.IsUnlocked;
		achievement.achievementID = googleAchievement.Id;
		achievement.achievementIndex = "<ACHIEVEMENT_ID_REACH_LEVEL_2>";
		_achievements.Add(achievement.achievementIndex, achievement);
		
		googleAchievement = PlayGamesPlatform.Instance.GetAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_3>");
		achievement = new AchievementInfo();
		achievement.current = googleAchievement.CurrentSteps;
		achievement.max = googleAchievement.TotalSteps;
		achievement.isUnlock = googleAchievement.IsUnlocked;
		achievement.achievementID = googleAchievement.Id;
		achievement.achievementIndex = "<ACHIEVEMENT_ID_REACH_LEVEL_3>";
		_achievements.Add(achievement.achievementIndex, achievement);
		
		googleAchievement = PlayGamesPlatform.Instance.GetAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_4>");
		achievement = new AchievementInfo();
		achievement.current = googleAchievement.CurrentSteps;
		achievement.max = googleAchievement.TotalSteps;
		achievement.isUnlock = googleAchievement.IsUnlocked;
		achievement.achievementID = googleAchievement.Id;
		achievement.achievementIndex = "<ACHIEVEMENT_ID_REACH_LEVEL_4>";
		_achievements.Add(achievement.achievementIndex, achievement);

		googleAchievement = PlayGamesPlatform.Instance.GetAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_5>");
		achievement = new AchievementInfo();
		achievement.current = googleAchievement.CurrentSteps;
		achievement.max = googleAchievement.TotalSteps;
		achievement.isUnlock = googleAchievement.IsUnlocked;
		achievement.achievementID = googleAchievement.Id;
		achievement.achievementIndex = "<ACHIEVEMENT_ID_REACH_LEVEL_5>";
		_achievements.Add(achievement.achievementIndex, achievement);

		googleAchievement = PlayGamesPlatform.Instance.GetAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_6>");
		achievement = new AchievementInfo();
		achievement.current = googleAchievement.CurrentSteps;
		achievement.max = googleAchievement.TotalSteps;
		achievement.isUnlock = googleAchievement.IsUnlocked;
		achievement.achievementID = googleAchievement.Id;
		achievement.achievementIndex = "<ACHIEVEMENT_ID_REACH_LEVEL_6>";
		_achievements.Add(achievement.achievementIndex, achievement);

	}
	
	/// <summary>
	/// When the player is available, it passes the current level to reachLevel. Otherwise it
	/// cancels any pending delayed call of the same name before queueing a new one, so at most one
	/// retry waits at a time.
	/// </summary>
	public void checkAllAchievement(){
		
		if(DataPersistent.Instance != null && DataPersistent.Instance.getMainPlayer() != null){
			int level = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
			reachLevel(level);
		}else{
			GoogleSDKManager.Instance.CancelInvoke("checkAllAchievement");
			GoogleSDKManager.Instance.Invoke("checkAllAchievement", 10);
		}
	}
	
	public void achievementIncrement(string achievementID, int value){
	}
	
	public class AchievementInfo{
		public string achievementIndex;
		public string achievementID;
		public int current;
		public int max;
		public bool isUnlock;
	}
	
	private AchievementInfo getAchivement(string ID){
		return null;
	}
	
	public void showAchievementsUI(){
		Social.ShowAchievementsUI();
	}
	
	/// <summary>
	/// The checks are cumulative rather than exclusive: level 4 reports the level 2, 3 and 4
	/// achievements and skips 5 and 6.
	/// </summary>
	public void reachLevel(int level){
		if(level >= 2){
			finishAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_2>", 100);
		}
		
		if(level >= 3){
			finishAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_3>", 100);
		}
		
		if(level >= 4){
			finishAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_4>", 100);
		}
		
		if(level >= 5){
			finishAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_5>", 100);
		}
		
		if(level >= 6){
			finishAchievement("<ACHIEVEMENT_ID_REACH_LEVEL_6>", 100);
		}
	}
	
	/// <summary>
	/// Reports only ids that are in the cache and not yet unlocked. An entry with a positive max is
	/// treated as step-based and is reported only while current is below max. An entry with max of
	/// zero or less is reported whenever it is still locked.
	/// </summary>
	public void finishAchievement(string id, int amount){
		AchievementInfo achievementInfo = null;
		if(_achievements.TryGetValue(id, out achievementInfo)){
			if(!achievementInfo.isUnlock){
				if(achievementInfo.max > 0){
					if(achievementInfo.current < achievementInfo.max){
						Social.ReportProgress (id, amount, reportProgressListener);
					}
				}else{
					Social.ReportProgress (id, amount, reportProgressListener);
				}
			}
		}else{
			Debug.Log("asdfasd");
		}
		
	}
	
	/// <summary>
	/// A false argument reports 0 progress instead of the full 100.
	/// </summary>
	public void achievement_reach_level_2(bool finish){
		Social.ReportProgress ("<ACHIEVEMENT_ID_REACH_LEVEL_2>", finish ? 100.0f : 0.0f, reportProgressListener);
	}
	
	public void achievement_reach_level_3(){
		Social.ReportProgress ("<ACHIEVEMENT_ID_REACH_LEVEL_3>", 100.0f, reportProgressListener);
	}
	
	public void achievement_reach_level_4(){
		Social.ReportProgress ("<ACHIEVEMENT_ID_REACH_LEVEL_4>", 100.0f, reportProgressListener);
	}
	
	public void achievement_reach_level_5(){
		Social.ReportProgress ("<ACHIEVEMENT_ID_REACH_LEVEL_5>", 100.0f, reportProgressListener);
	}
	
	public void achievement_reach_level_6(){
		Social.ReportProgress ("<ACHIEVEMENT_ID_REACH_LEVEL_6>", 100.0f, reportProgressListener);
	}
	
	void reportProgressListener (bool success) {
		if (success) {
			Debug.Log("report progress successful");
		} else {
			Debug.Log("report progress failed");
		}
	}
}

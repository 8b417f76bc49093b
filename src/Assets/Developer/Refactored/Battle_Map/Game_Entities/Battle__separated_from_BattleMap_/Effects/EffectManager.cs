/*
 * Owns every Effect on the battle map. It creates effects by name through EffectFactory, plays
 * them, keeps them in a list and removes them either at once or after fading their audio out. A
 * faded removal ramps the volume to zero with CCActionFadeOutAudio and schedules a time-planner
 * callback that calls removeEffect again with no fade. It also listens to SceneManager scene
 * events to start the "Village" effect and to fade it or the battle sounds on a switch;
 * _playingSound records whether the Village effect was started.
 */
using UnityEngine;
using System.Collections.Generic;
using Cocos2D;

[System.Serializable]
public class EffectManager
{
    private EffectFactory _effectFactory;
    private List<Effect> _listEffects;
    private AudioManager _audioMan;
    public bool _playingSound;
    public EffectManager(BattleMap world)
    {
        _effectFactory = new EffectFactory(world, this);
        _listEffects = new List<Effect>();

        this._audioMan = Singleton<AudioManager>.Instance;

        Singleton<SceneManager>.Instance.OnBattleMapSceneStartLoading += this.onBattleMapScene;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += this.onMapScene;

    }

    /// <summary>
    /// The duration reaches only the image. Audio and particles get 0, so the audio has no time
    /// deadline and ends only when its players do.
    /// </summary>
    public Effect addEffectAndPlay(string effectName, float duration = 0 ,float posX = 0,float posY = 0, float debugDamageRad = 0, float angle = 0)
    {

        Effect effect = _effectFactory.createEffect(effectName, duration, posX, posY, debugDamageRad, angle);
        if (effect != null)
        {
            effect.playEffects(0, 0, duration);
        }
        _listEffects.Add(effect);
        return effect;
    }

    public void removeEffect(Effect effect, float timeFade = 0)
    {
        if (effect.isBeingRemoved())
            return;

        // Find(effect.Equals) matches by reference, because Effect does not override Equals, and
        // an effect not in the list is ignored. finish(false) stops the parts calling back into
        // checkIfFinish and re-entering this method.
        if (timeFade <= 0)
        {
            Effect effectToRemove = _listEffects.Find(effect.Equals);
            if (effectToRemove != null)
            {
                if (!effectToRemove.isFinish())
                {
                    effectToRemove.finish(false);
                }

                effectToRemove.destroy();
                _listEffects.Remove(effectToRemove);
            }
        }
        else
        {
            // A fade acts only on audio: an effect with no audio and a positive timeFade is left
            // as it is.
            if (effect.hasAudio())
            {
                removeEffectAudio(effect, timeFade);
            }


        }
    }

    /// <summary>
    /// The start volume is the lower of the global music or SFX volume and the player's current
    /// volume. For example, SFX volume 1 with the source at 0.4 fades from 0.4. The low player
    /// compares against that already-reduced value, so main 0.4 and low 0.7 both fade from 0.4.
    /// </summary>
    private void removeEffectAudio(Effect effect, float timeFade = 0)
    {
        if (effect == null || effect.getEffectAudio() == null || effect.getEffectAudio().getData() == null)
        {
            return;
        }
        AudioPlayer soundPlayer = effect.getEffectAudio().getData().mainSoundPlayer;

        float currVolume = _audioMan.soundIsMusic(effect.getModel().Name) ? _audioMan.getVolumeMusic() : _audioMan.getVolumeSFX();
        /**
         * When overriding a soundplayer (Adjutrix as an example) the effect model doesnt know that its audiosource is overriden,
         * so here we check the overriden source aswell. If the source is overriden the volume cannot be the effect model's default volume(because it's clearly overriden)
         * (we check the effect's model because the loop only asks the global volumes)
         * If something breaks, this is probably the culprit
         */
        currVolume = Mathf.Min(effect.getEffectAudio().getData().mainSoundPlayer.getAudioSource().volume, currVolume);
        CCActionFadeOutAudio fadeOff = new CCActionFadeOutAudio(timeFade, currVolume, 0f);
        Singleton<CCActionManager>.Instance.AddAction(fadeOff, soundPlayer);

        soundPlayer = effect.getEffectAudio().getData().lowSoundPlayer;
        if (soundPlayer != null)
        {
            currVolume = Mathf.Min(effect.getEffectAudio().getData().lowSoundPlayer.getAudioSource().volume, currVolume);
            fadeOff = new CCActionFadeOutAudio(timeFade, currVolume, 0f);
            Singleton<CCActionManager>.Instance.AddAction(fadeOff, soundPlayer);
        }

        // After timeFade seconds, the callback calls removeEffect with the default fade of 0,
        // which takes the immediate path and drops the effect from the list.
        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), timeFade, new EffectFadeOutComplete(effect), timeFade); 
    }

    private class EffectFadeOutComplete : TimePlanner.ITimePlannerComplete
    {
        private Effect _effect;

        public EffectFadeOutComplete(Effect effect)
        {
            _effect = effect;
        }


        #region ITimePlannerComplete Members

        /// <summary>
        /// Goes through the BattleMap singleton's manager, not through the manager that started the
        /// fade.
        /// </summary>
        public void onTimeComplete()
        {
            if (_effect != null)
            {
                Singleton<BattleMap>.Instance.getEffectManager().removeEffect(_effect);

            }
        }

        #endregion
    }

    /// <summary>
    /// Walks the list backwards and skips null entries. Names must match exactly under
    /// string.CompareTo, which compares by culture. With no fade, matches are collected, then
    /// finished without a callback and dropped from the list; with a fade, each one is handed to
    /// removeEffect.
    /// </summary>
    public void removeEffectByName(string effect, float timeFade = 0)
    {
        List<Effect> effectsToRemove = new List<Effect>();
        for (int i = _listEffects.Count - 1; i >= 0 ; i--)
        {
            if (_listEffects[i] == null)
                continue;
            if (_listEffects[i].getModel() != null &&_listEffects[i].getModel().Name.CompareTo(effect) == 0)
            {
                if(timeFade <= 0)
                    effectsToRemove.Add(_listEffects[i]);
                else
                    removeEffect(_listEffects[i], timeFade);

            }
        }
        for (int i = effectsToRemove.Count - 1; i >= 0; i--)
        {
            effectsToRemove[i].finish(false);
            _listEffects.Remove(effectsToRemove[i]);
        }
    }
    /// <summary>
    /// Entering a village scene starts Village once and fades Battle and PreBattle over 2 seconds.
    /// Entering Attack or Replay fades Village over 2 seconds. Other modes change nothing.
    /// </summary>
    public void onBattleMapScene(IScene oldScene, IScene newScene)
    {
        if (newScene.getOpenMode() == EScene.Village)
        {
            if (!_playingSound)
            {
                _playingSound = true;
                Singleton<BattleMap>.Instance.addEffectAndPlay("Village");
                removeEffectByName("Battle",2);
                removeEffectByName("PreBattle",2);
            }
        }
        else if (newScene.getOpenMode() == EScene.Attack)
        {
            if (_playingSound)
            {
                removeEffectByName("Village",2);
                _playingSound = false;


            }
        }
        else if (newScene.getOpenMode() == EScene.Replay)
        {
            if (_playingSound)
            {
                removeEffectByName("Village",2);
                _playingSound = false;


            }
        }
    }

    /// <summary>
    /// Starts Village only if it is not already marked as playing, so a repeated load does not
    /// stack a second copy.
    /// </summary>
    public void onMapScene()
    {
        if (!_playingSound)
        {
            _playingSound = true;
            Singleton<BattleMap>.Instance.addEffectAndPlay("Village");
        }
    }


    /// <summary>
    /// Destroys each effect's image and empties the list. _playingSound is reset, so the next
    /// village scene or map load starts Village again.
    /// </summary>
    public void clearEffects()
    {
        for (int i = _listEffects.Count - 1; i >= 0; i--)
        {
            if (_listEffects[i] != null)
                _listEffects[i].destroy();
        }
        _listEffects.Clear();

        _playingSound = false;
    }
}

/*
 * Builds one reusable AudioSource per recurring sound effect, plus one for background music, all
 * on the main camera's GameObject when Start runs, and plays them on request. One-off sounds get a
 * temporary source that is destroyed once its clip has had time to finish. Day, night and cave
 * music share the single background source, and isDay remembers the last day/night choice so that
 * music can be restored later. Volumes come from Controller. ApplyVolume re-reads the effects
 * volume, passes it to AdjustVolume subscribers and copies it onto every persistent effect source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	// Audio sources
	AudioSource eatSource;
	AudioSource lowEnergySource;
	AudioSource taskSource;
	AudioSource fireSource;
	AudioSource backgroundSource;
	AudioSource logTouchSource;
	AudioSource drinkSource;
	AudioSource bossAttackSource;
	AudioSource mushroomSource;
	AudioSource invincibilitySource;
	AudioSource healthRechargeSource;
	AudioSource callSource;
	AudioSource clanFoundSource;
	AudioSource wiseSource;
	// Unity audio clips
	public AudioClip dayBackgroundClip;
	public AudioClip nightBackgroundClip;
	public AudioClip caveClip;
	public AudioClip battleStartClip;
	public AudioClip gameOverClip;
	public AudioClip familyClip;
	public AudioClip bossClip;
	public AudioClip eatClip;
	public AudioClip lowEnergyClip;
	public AudioClip taskClip;
	public AudioClip levelUpClip;
	public AudioClip fireClip;
	public AudioClip logTouchClip;
	public AudioClip drinkClip;
	public AudioClip bossAttackClip;
	public AudioClip mushroomClip;
	public AudioClip clanBossDefeatClip;
	public AudioClip allBossesDefeatClip;
	public AudioClip allSuperBossesDefeatClip;
	public AudioClip invincibilityClip;
	public AudioClip homeCompleteClip;
	public AudioClip gameWonClip;
	public AudioClip healthRechargeClip;
	public AudioClip callClip;
	public AudioClip clanFoundClip;
	public AudioClip wiseClip;

	/// <summary>
	/// Subscribers to AdjustVolume receive the effects volume each time ApplyVolume runs.
	/// </summary>
	public delegate void SoundDelegate(float volume);
	public event SoundDelegate AdjustVolume;

	/// <summary>
	/// Holds the last value given to PlayBackgroundSound. It defaults to false, so
	/// PlayNormalBackgroundSound called before any PlayBackgroundSound plays the night clip.
	/// </summary>
	bool isDay;
	/// <summary>
	/// The Play methods use these fields without null checks, so they depend on Start having run
	/// first. StopDrinkSound and AdjustBackgroundVolume test their source before using it.
	/// </summary>
	void Start(){
		float bgVol = Controller.GetMusicValue();
		float sfxVol = Controller.GetSFXValue();
		eatSource 	 		 =  GetAudioSource( eatClip , sfxVol);
		lowEnergySource 	 =  GetAudioSource( lowEnergyClip , sfxVol );
		taskSource    		 =  GetAudioSource( taskClip	, sfxVol);
		fireSource    		 =  GetAudioSource( fireClip	, sfxVol);
		logTouchSource 	  	 =  GetAudioSource( logTouchClip, sfxVol);
		drinkSource 	   	 =  GetAudioSource( drinkClip	, sfxVol);
		// The drink sound repeats until StopDrinkSound is called.
		drinkSource.loop	 =  true;
		// Background music uses the music volume rather than the effects volume, and ApplyVolume
		// never changes it. Only AdjustBackgroundVolume does.
		backgroundSource      =  GetAudioSource( dayBackgroundClip , bgVol );
		// The background source starts stopped but looping. Music begins only through
		// PlayBackgroundSound or PlayCaveSound.
		backgroundSource.Stop();
		backgroundSource.loop = true;
		bossAttackSource 	  =  GetAudioSource( bossAttackClip , sfxVol );
		mushroomSource       =  GetAudioSource( mushroomClip , sfxVol );
		invincibilitySource  =  GetAudioSource( invincibilityClip , sfxVol );
		healthRechargeSource =  GetAudioSource( healthRechargeClip , sfxVol );
		callSource = GetAudioSource(callClip, sfxVol);
		clanFoundSource = GetAudioSource(clanFoundClip, sfxVol);
		wiseSource = GetAudioSource(wiseClip, sfxVol);
	}

	void PlayTempSource(AudioClip clip){
		// Each call adds a new component, so overlapping one-off sounds each get their own source.
		AudioSource source = GetAudioSource(clip, Controller.GetSFXValue());
		source.Play();
		// Unity removes the component after the clip's length in seconds, so temporary sources do
		// not pile up on the camera.
		Destroy(source, source.clip.length);
	}

	AudioSource GetAudioSource(AudioClip clip, float volume = 0.75f){
		// Because every source is added to the main camera's GameObject, sounds play from the
		// listener's position.
		AudioSource source = Camera.main.gameObject.AddComponent<AudioSource> ();
		source.clip = clip;
		source.playOnAwake = false;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.loop = false;
		source.volume = volume;
		return source;
	}


	public void PlayBackgroundSound( bool isDay ){
		AudioClip clip = null;
		this.isDay = isDay;
		if( isDay ){
			clip = dayBackgroundClip;

		}else{
			clip = nightBackgroundClip;
		}
		// Stops the current music before swapping the clip. The loop flag set in Start still
		// applies, so the new clip repeats.
		if( backgroundSource.isPlaying ){
			backgroundSource.Stop();
		}
		backgroundSource.clip = clip;
		backgroundSource.Play();
	}

	public void PlayBattleStartSound(){
		PlayTempSource(battleStartClip);
	}

	public void PlayGameOverSound(){
		PlayTempSource(gameOverClip);
	}

	public void PlayFamilySound(){
		PlayTempSource (familyClip);
	}

	public void PlayBossSound(){
		PlayTempSource (bossClip);
	}

	public void PlayEatSound(){
		eatSource.Play ();
	}

	public void PlayLowEnergySound(){
		lowEnergySource.Play();
	}

	public void PlayLevelUpSound(){
		PlayTempSource( levelUpClip );
	}

	public void PlayFireSound(){
		fireSource.Play();
	}

	/// <summary>
	/// A clip passed in replaces taskSource's clip permanently. Later calls with null replay the
	/// last clip given, not the inspector taskClip.
	/// </summary>
	public void PlayTaskSound(AudioClip clip = null){
		if (clip != null) {
			taskSource.clip = clip;
		}
		taskSource.Play();
	}

	public void MuteBackgroundSource( bool mute ){
		// Muting silences the source without stopping it.
		backgroundSource.mute = mute;
	}

	public void PlayCaveSound(){
		if (backgroundSource.isPlaying) {
			backgroundSource.Stop();
		}
		// Cave music replaces the day or night clip but leaves isDay unchanged, so
		// PlayNormalBackgroundSound can switch back afterwards.
		backgroundSource.clip = caveClip;
		backgroundSource.Play();
	}

	public void PlayNormalBackgroundSound(){
		PlayBackgroundSound (isDay);
	}

	public void PlayLogTouchSound(){
		logTouchSource.Play();
	}

	public void PlayDrinkSound(){
		drinkSource.Play();
	}

	public void StopDrinkSound(){
		if (drinkSource) {
			drinkSource.Stop();
		}
	}

	public void PlayBossAttackSound(){
		bossAttackSource.Play();
	}

	public void PlayMushroomSound(){
		mushroomSource.Play();
	}

	public void AdjustBackgroundVolume(float volume){
		if (backgroundSource) {
			backgroundSource.volume = volume;
		}
	}

	public void PlayClanBossDefeatSound(){
		PlayTempSource(clanBossDefeatClip);
	}

	public void PlayAllClanBossesDefeatSound(){
		PlayTempSource (allBossesDefeatClip);
	}

	public void PlayAllBossesDefeatSound(){
		PlayTempSource(allBossesDefeatClip);
	}

	public void PlayAllSuperBossesDefeatSound(){
		PlayTempSource(allSuperBossesDefeatClip);
	}

	public void PlayHomeCompleteSound(){
		PlayTempSource(homeCompleteClip);
	}

	public void PlayGameWonSound(){
		PlayTempSource(gameWonClip);
	}

	public void PlayInvincibilitySound(){
		invincibilitySource.Play();
	}

	public void PlayHealthRechargeSound(){
		healthRechargeSource.Play();
	}

	public void PlayCallSound(){
		callSource.Play();
	}

	public void PlayClanFoundSound(){
		clanFoundSource.Play();
	}

	public void PlayWiseSound(){
		wiseSource.Play();
	}
	
	public void ApplyVolume(){
		// The background source is left out here because its volume follows the music setting.
		float volume = Controller.GetSFXValue();
		if (AdjustVolume != null) {
			AdjustVolume(volume);
		}
		eatSource.volume = volume;
		lowEnergySource.volume = volume;
		taskSource.volume = volume;
		fireSource.volume = volume;
		logTouchSource.volume = volume;
		drinkSource.volume = volume;
		bossAttackSource.volume = volume;
		mushroomSource.volume = volume;
		invincibilitySource.volume = volume;
		healthRechargeSource.volume = volume;
		callSource.volume = volume;
		clanFoundSource.volume = volume;
		wiseSource.volume = volume;
	}
}

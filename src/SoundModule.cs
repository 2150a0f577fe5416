/*
 * Routes play, loop and stop requests by name to a list of wave players held by a lazily created
 * shared instance. Each lookup scans in insertion order and acts on the first match, so a
 * duplicate name only reaches the earliest entry.
 */
using System;
using System.Media;
using System.Collections.Generic;



namespace UniverseConquest2{

class SoundModule{
	private static SoundModule instance;
	public static  SoundModule GetInstance(){
		if(instance == null){
			instance = new SoundModule();
		}
		return instance;
	}
	bool soundEnabled = true;

	List<Sound> sound_list = new List<Sound>();

	public void EnableSound(bool es){
		soundEnabled = es;
	}
	public void AddSound(string snd_fn, string name){
		sound_list.Add(new Sound(snd_fn, name));
	}
	/// <summary>
	/// Unknown names do nothing; a null name throws at Equals.
	/// </summary>
	public void Play(string name){
		// Disabling only blocks starts; a loop already running keeps playing.
		if(!soundEnabled) return;
		for(int i=0; i < sound_list.Count; i++){
			if(name.Equals(sound_list[i].GetName())){
				sound_list[i].Play();
				return;
			}
		}
	}
	public void Stop(string name){
		for(int i=0; i < sound_list.Count; i++){
			if(name.Equals(sound_list[i].GetName())){
				sound_list[i].Stop();
				return;
			}
		}
	}
	public void PlayLoop(string name){
		if(!soundEnabled) return;
		for(int i=0; i < sound_list.Count; i++){
			if(name.Equals(sound_list[i].GetName())){
				sound_list[i].PlayLoop();
				return;
			}
		}
	}
	public void StopAll(){
		for(int i=0; i < sound_list.Count; i++){
			sound_list[i].Stop();
		}

	}
	/// <summary>
	/// Stops before disposing each player, then empties the list so names can be registered afresh.
	/// </summary>
	public void ClearSounds(){
		StopAll();
		for(int i=0; i < sound_list.Count; i++){
			sound_list[i].Delete();
		}

		sound_list.Clear();
	}
	class Sound{
		string name = "";
		SoundPlayer snd_player;

		public void Play(){
			snd_player.Play();
		}
		public void PlayLoop(){
			snd_player.PlayLooping();
		}
		public void SetName(string n){
			name = n;
		}
		public string GetName(){
			return name;
		}
		public void Stop(){
			snd_player.Stop();

		}
		public Sound(string fn, string n){
			snd_player = new SoundPlayer(fn);
			name = n;
		}

		public void Delete(){
			snd_player.Dispose();
		}

		~Sound(){}
	}

}//class SoundModule

}//namespace UniverseConquest2

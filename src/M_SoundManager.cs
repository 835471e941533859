/*
 * Holds every AudioSource used for music and sound effects behind a single static instance, and
 * mutes or unmutes them as two groups. The first instance to run Awake becomes Instance; any later
 * one removes itself. MuteControl picks the group with isBgm, either the two BGM tracks or all the
 * effect sources. It then sets mute to match isMute.
 */
using UnityEngine;
public class M_SoundManager : MonoBehaviour
{
	private static M_SoundManager instance = null;
	/// <summary>
	/// The setter discards any assigned value, so Instance can only be set by Awake.
	/// </summary>
	public static M_SoundManager Instance
	{
		get { return instance; }
		set {}
	}
	/// <summary>
	/// Instance stays null until this Awake runs. DestroyImmediate(this) removes only this
	/// duplicate component, not its GameObject.
	/// </summary>
	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			DestroyImmediate (this);
		}
	}
	void Start()
	{



	}
	/// <summary>
	/// Each call touches one group only. For example, MuteControl(false, true) silences every
	/// effect source but leaves both BGM tracks playing. A new AudioSource field must be added to
	/// both the mute and the unmute list to follow these settings.
	/// </summary>
	public void MuteControl(bool isBgm, bool isMute)
	{
		if(isMute)
		{
			if(isBgm)
			{
				BGM_title.mute = true;
				BGM_in_game.mute = true;
			}
			if(!isBgm)
			{
				click_general.mute = true;
				click_hero.mute = true;
				click_upgrade.mute = true;
				dragon_fly.mute = true;
				enemy_damage_slime.mute = true;
				enemy_damage_general.mute = true;
				item_meteor.mute = true;
				item_fire.mute = true;
				item_laser.mute = true;
				item_gain.mute = true;
				item_shield.mute = true;
				item_heal.mute = true;
				arrow_shot.mute = true;
				arrow_bullet.mute = true;
				arrow_ice.mute = true;
				arrow_fire.mute = true;
				stage_clear.mute = true;
				game_over.mute = true;
				horse_howl.mute = true;
				castle_damage.mute = true;
				magic_ball.mute = true;
				magic_black_hole.mute = true;
				magic_tak.mute = true;
				magic_thunder.mute = true;
				bossAppear.mute = true;
				bossWarn.mute = true;
				bossAttack.mute = true;
				castle_break.mute = true;
				reward_ads.mute = true;
                hero_ride.mute = true;
                hero_die.mute = true;
			}
		}
		else if(!isMute)
		{
			if(isBgm)
			{
				BGM_title.mute = false;
				BGM_in_game.mute = false;
			}
			if(!isBgm)
			{
				click_general.mute = false;
				click_hero.mute = false;
				click_upgrade.mute = false;
				dragon_fly.mute = false;
				enemy_damage_slime.mute = false;
				enemy_damage_general.mute = false;
				item_meteor.mute = false;
				item_fire.mute = false;
				item_laser.mute = false;
				item_gain.mute = false;
				item_shield.mute = false;
				item_heal.mute = false;
				arrow_shot.mute = false;
				arrow_bullet.mute = false;
				arrow_ice.mute = false;
				arrow_fire.mute = false;
				stage_clear.mute = false;
				game_over.mute = false;
				horse_howl.mute = false;
				castle_damage.mute = false;
				magic_ball.mute = false;
				magic_black_hole.mute = false;
				magic_tak.mute = false;
				magic_thunder.mute = false;
				bossAppear.mute = false;
				bossWarn.mute = false;
				bossAttack.mute = false;
				castle_break.mute = false;
				reward_ads.mute = false;
                hero_ride.mute = false;
                hero_die.mute = false;
			}
		}
	}
	/// <summary>
	/// These two fields form the BGM group. Every field below them is switched by the effects
	/// branch of MuteControl.
	/// </summary>
	public AudioSource BGM_in_game;
	public AudioSource BGM_title;
	public AudioSource click_general;
	public AudioSource click_hero;
	public AudioSource click_upgrade;
	public AudioSource dragon_fly;
	public AudioSource enemy_damage_slime;
	public AudioSource enemy_damage_general;
	public AudioSource item_meteor;
	public AudioSource item_fire;
	public AudioSource item_laser;
	public AudioSource item_gain;
	public AudioSource item_shield;
	public AudioSource item_heal;
	public AudioSource arrow_shot;
	public AudioSource arrow_bullet;
	public AudioSource arrow_ice;
	public AudioSource arrow_fire;
	public AudioSource stage_clear;
	public AudioSource game_over;
	public AudioSource horse_howl;
	public AudioSource castle_damage;
	public AudioSource magic_ball;
	public AudioSource magic_black_hole;
	public AudioSource magic_tak;
	public AudioSource magic_thunder;
	public AudioSource bossAppear;
	public AudioSource bossWarn;
	public AudioSource bossAttack;
	public AudioSource castle_break;
	public AudioSource reward_ads;
    public AudioSource hero_ride;
    public AudioSource hero_die;
}

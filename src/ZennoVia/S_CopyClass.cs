/*
 * Declares the listener and state interfaces and the enums shared across the game: scene indexes,
 * store hero grades, manager states, and the event identifiers posted through the event manager.
 * Listeners are registered per EVENT_TYPE and receive the sender plus one untyped parameter, whose
 * type depends on the event.
 */
using UnityEngine;
using ZennoVia.EnumList;
 
namespace ZennoVia
{
    public interface IEventListener
    {
        /// <summary>
        /// The param default lets handlers be called without a payload; handlers must cast it to
        /// the type their event carries.
        /// </summary>
        void OnEvent(EVENT_TYPE eventType, Component sender, object param = null);
    }

    public interface IStateObject
    {
        void InitState();
        void OnChangeState(State state);
    }
}
 
namespace ZennoVia.EnumList
{
    /// <summary>Scene build indexes posted with CHANGE_SCENE.</summary>
    public enum GAME_STATE
    {
        IN_GAME = 2
    }

    /// <summary>Hero grades bought in the store, valued as the HumanType whose heroLevel they raise.</summary>
    public enum HERO_TYPE
    {
        /// <summary>
        /// Worked example: SWORD_4_GRADE is 4, which is KNIGHT_3; ARROW_4_GRADE is 10, HUNTER_3;
        /// WAND_4_GRADE is 16, MAGICIAN_3. Grade N thus maps to the line's value with index N minus
        /// 1.
        /// </summary>
        SWORD_4_GRADE = 4,
        SWORD_5_GRADE = 5,
        SWORD_6_GRADE = 6,
        ARROW_4_GRADE = 10,
        ARROW_5_GRADE = 11,
        ARROW_6_GRADE = 12,
        WAND_4_GRADE = 16,
        WAND_5_GRADE = 17,
        WAND_6_GRADE = 18
    }

    public enum STATE_TYPE
    {
        GAMEMANAGER_TITLE,
        GAMEMANAGER_STAGE,
        GAMEMANAGER_STORE
    }
 
    /// <summary>
    /// Values are implicit, numbered from 0 in declaration order, so inserting a member shifts the
    /// number of every later one.
    /// </summary>
    public enum EVENT_TYPE
    {
        // default
        CHANGE_SCENE,
        ADD_LISTENER,
        REMOVE_LISTENER,
        INIT_EVENT_LISTENER_IN_MANAGER,
		INIT_GAME,
		INIT_UI_PANEL,
		TOUCH_PANEL,
		UPDATE_IS_BGM_MUTE,
		UPDATE_IS_EFFECT_MUTE,
        INIT_DRAGON,
        SHAKE_CAMERA,
        SHAKE_CAMERA_BOSS,
        GAME_OVER,
        HIT_EGG,
        STAGE_CLEAR,
        STAGE_START,
        KILL_ENEMY,
        /// <summary>
        /// Payload is the joystick's unit Vector2 direction, posted every frame while a drag is
        /// active.
        /// </summary>
        DRAGON_MOVE,
        /// <summary>
        /// Payload is a bool: false on touch down, true on release while timeScale is above 0.
        /// </summary>
        CLICK_BOOST,
        SHOT_ARROW,
        SHOT_ENEMY_ATTACK,

        SET_MINE,
        SET_FIRE,
        SET_HERO_MINE,
        SET_METEO,
        SET_ALL_METEO,
        SET_BLACK_HOLE,
        CHANGE_HUMAN,
        CHANGE_DRAGON,
        GAIN_COIN,
        CREATE_COIN,
        CREATE_PARTICLE,
        GET_ITEM,
        SHOT_ITEM_FIRE,
        TEL_REMOVE_IN_ENEMY_LIST,
        STAGE_CLEAR_SEND_UI,
        CREATE_EXPLOSION_ITEM,
        CREATE_EXPLOSION_HERO,
        EGG_HEAL_ITEM,
        HEAL_HERO,
        GAME_OVER_MOVE_FINISH,
        RENEW_IN_APP_PANEL,
        BUY_DOUBLE_COIN_APPLY,
        GAIN_SCORE,
        APPEAR_BOSS,
        CLEAR_BOSS,
        CLEAR_BOSS_AND_START,
        DIE_HERO,
        CREATE_HORSE_RESPAWN_START,
        CREATE_HORSE,

        UPDATE_DB_NOW_HERO_INDEX,
        UPDATE_DB_IS_BUY_NO_ADS,
        UPDATE_DB_IS_COMPLETE_TUTORIAL,
        UPDATE_DB_IS_BUY_DOUBLE_COIN,
        UPDATE_DB_VISIT_COUNT,
        UPDATE_DB_NOW_COIN,
        UPDATE_DB_DRAGON_LEVEL,
        UPDATE_DB_CASTLE_LEVEL,
        UPDATE_DB_HERO_LEVEL,
        UPDATE_DB_BEST_WAVE,
        UPDATE_DB_IS_NORMAL_CLEAR,
        UPDATE_DB_IS_NEW,

		CHANGE_BACK_GROUND,
		NO_ADS_BUTTON_INACTIVE,
		VIDEO_REWARD
    }
}

// Imported by files of the framework's event, interface and option parts; they declare nothing used here.
namespace ZennoVia.EventManager { }
namespace ZennoVia.UserInterface { }
namespace ZennoVia.Options { }

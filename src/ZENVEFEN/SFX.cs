/*
 * Maps each sound effect in the game to a path under Sound/SFX inside a Unity Resources folder,
 * and loads the clip for a given path. The constants are only keys, and nothing is loaded until a
 * caller passes one to Load, which prepends PATH and asks Resources.Load for the asset. Keys are
 * grouped by area of the game, each group in its own subfolder. Several keys share one path, so
 * one clip can serve more than one action.
 */
using UnityEngine;

/// <summary>
/// Sfx.
/// A convenience class that help us to load our sounds.
/// </summary>
namespace ZENVEFEN{
public class SFX{

	/// <summary>
	/// Prefix joined to every key in Load. It ends with a slash and no key starts with one, so
	/// "Sound/SFX/" + "GUI/Popp" becomes "Sound/SFX/GUI/Popp". It must stay relative to a Resources
	/// folder with no file extension, as Resources.Load expects.
	/// </summary>
	public const string PATH = "Sound/SFX/";

	/*
	 * General
	 */
	public const string PLACE_HOLDER = "Dummy";
	/// <summary>
	/// Opening and closing the gate use the same path, so both keys load the same asset.
	/// </summary>
	public const string GENERAL_GATE_OPEN = "Allmant/Garageport";
	public const string GENERAL_GATE_CLOSE = "Allmant/Garageport";
	
	/// <summary>
	/// Hood and cap sounds come in open and close pairs with separate files. The cap pair's files
	/// are also used by HOOD_HARD_CAP_OPEN and HOOD_HARD_CAP_CLOSE, so replacing these files
	/// changes both groups.
	/// </summary>
	public const string GENERAL_HOOD_OPEN = "Allmant/Oppna_motorhuv";
	public const string GENERAL_HOOD_CLOSE = "Allmant/Stang_motorhuv";
	
	public const string GENERAL_CAP_OPEN = "Allmant/Oppna_tanklock";
	public const string GENERAL_CAP_CLOSE = "Allmant/Stanga_tanklock";

	/// <summary>
	/// Numbered keys like these are separate files for one action. This class only stores them and
	/// picks none, so any choice among _1, _2 and _3 is left to the caller.
	/// </summary>
	public const string GENERAL_PICK_UP_1 = "Allmant/Ta_tag_pop_1";
	public const string GENERAL_PICK_UP_2 = "Allmant/Ta_tag_pop_2";
	public const string GENERAL_PICK_UP_3 = "Allmant/Ta_tag_pop_3";
	public const string GENERAL_DREAM = "Allmant/Dreaming_of_winning";

	/// <summary>
	/// Like every key here, these are plain strings checked only when Load runs, so a misspelt path
	/// compiles fine and shows up as a logged error and a null clip at run time.
	/// </summary>
	public const string GENERAL_BUY = "Allmant/Buy_stuff";
	public const string GENERAL_FANFARE = "Allmant/Tada";

	public const string GENERAL_CASH_REGISTER_OPEN = "Allmant/Cash_register";
	public const string GENERAL_CASH_REGISTER_CLOSE = "Allmant/Cash_register_close";

	/// <summary>
	/// Three numbered doorbell variants, handled the same way as the pick-up variants above.
	/// </summary>
	public const string GENERAL_DOORBELL_1 = "Allmant/Dorrklocka_1";
	public const string GENERAL_DOORBELL_2 = "Allmant/Dorrklocka_2";
	public const string GENERAL_DOORBELL_3 = "Allmant/Dorrklocka_3";
	/*
	 * AddOns
	 */
	public const string ADD_ONS_PROPELLER = "Accessoarer/Propeller";
	/// <summary>
	/// Add-on keys have their own subfolder, and Load joins them to PATH the same way as every
	/// other key.
	/// </summary>
	public const string ADD_ONS_RADAR = "Accessoarer/Radar_beam";
	public const string ADD_ONS_SIREN = "Accessoarer/Siren";
	
	/*
	 * Issues
	 */
	public const string ISSUES_FAN_BELT_START = "BilFel/Flaktrem_start";
	/// <summary>
	/// Three separate files make up the fan belt sound. Load hands back one AudioClip per key, so
	/// the caller must play them in turn.
	/// </summary>
	public const string ISSUES_FAN_BELT_LOOP = "BilFel/Flaktrem_loop";
	public const string ISSUES_FAN_BELT_STOP = "BilFel/Flaktrem_avslut";
	
	/// <summary>
	/// Three smoke variants with different names rather than numbers, so they cannot be picked by
	/// building a numbered key.
	/// </summary>
	public const string ISSUES_SMOKE_SHORT = "BilFel/Rokpuff_1";
	public const string ISSUES_SMOKE_SOFT = "BilFel/Rokpuff_2_mjuk";
	public const string ISSUES_SMOKE_LONG = "BilFel/Host_sen_rokpuff";

	/// <summary>
	/// Numbered variants one to three, like the pick-up keys.
	/// </summary>
	public const string ISSUES_OBJECT_SHAKE_1 = "BilFel/Skrap_som_skakar_1";
	public const string ISSUES_OBJECT_SHAKE_2 = "BilFel/Skrap_som_skakar_2";
	public const string ISSUES_OBJECT_SHAKE_3 = "BilFel/Skrap_som_skakar_3";

	public const string ISSUES_ENGINE_BROKEN = "BilFel/Trasig_motor";

	public const string ISSUES_LOW_ON_OIL = "BilFel/Low_on_oil";
	/// <summary>
	/// Low oil and failed start are single clips with no numbered variants.
	/// </summary>
	public const string ISSUES_ENGINE_START_FAIL = "BilFel/Starta_misslyckas";

	/// <summary>
	/// Four numbered variants. Their names lack the ISSUES_ prefix, but they sit in a different
	/// subfolder and still go through the same PATH in Load.
	/// </summary>
	public const string CHANGE_PARTS_1 = "BytaDelar/Fasta_nya_delar";
	public const string CHANGE_PARTS_2 = "BytaDelar/Fasta_nya_delar_2";
	public const string CHANGE_PARTS_3 = "BytaDelar/Fasta_nya_delar_3";
	public const string CHANGE_PARTS_4 = "BytaDelar/Fasta_nya_delar_4";
	/*
	 * Tier service station
	 */
	public const string TIER_BLOW = "Dackservice/Dackexplosion";
	/// <summary>
	/// Tire service sounds each have a single file in their own subfolder.
	/// </summary>
	public const string TIER_GROW = "Dackservice/Dackknarr";
	public const string TIER_AIR_IN = "Dackservice/Luft_in";
	public const string TIER_AIR_OUT = "Dackservice/Luft_ut";
	/// <summary>
	/// Both tire pump buttons point into the GUI folder, not the tire folder, and share one file.
	/// That file differs from the one GUI_BUTTON_PRESS uses.
	/// </summary>
	public const string TIER_BUTTON_PRESS_AIR_IN = "GUI/Knapptryck_2";
	public const string TIER_BUTTON_PRESS_AIR_OUT = "GUI/Knapptryck_2";

	/*
	 * GUI
	 */
	public const string GUI_BUBBLE_IN = "GUI/Bubbla_in";
	/// <summary>
	/// Bubble in and out are a pair of separate files.
	/// </summary>
	public const string GUI_BUBBLE_OUT = "GUI/Bubbla_ut";
	
	/// <summary>
	/// Two error variants, numbered like other variant sets.
	/// </summary>
	public const string GUI_ERROR_1 = "GUI/Fel_1";
	public const string GUI_ERROR_2 = "GUI/Fel_2";

	/// <summary>
	/// This file is also used by HOOD_TURN_KEY_ON and HOOD_TURN_KEY_OFF, so changing it changes
	/// those sounds too.
	/// </summary>
	public const string GUI_BUTTON_PRESS = "GUI/Knapptryck_1";
	public const string GUI_UNLOCK_NEW_STUFF = "GUI/Lasa_upp_nytt";
	public const string GUI_POP = "GUI/Popp";

	/*
	 * Character
	 */
	public const string CHAR_SNORE = "Karaktaren/Snark";

	/*
	 * Customer 1 - Happy chap
	 */
	public const string CUSTOMER_1_ANGRY_1 = "Kunder/Kund1/angry_1";
	/// <summary>
	/// Each customer has its own subfolder with the same file names (angry_n, fright_n, happy_n,
	/// surprised_n, talk_n), so only the folder part of the path differs. Customer 1 has five
	/// variants per mood and two talk clips.
	/// </summary>
	public const string CUSTOMER_1_ANGRY_2 = "Kunder/Kund1/angry_2";
	public const string CUSTOMER_1_ANGRY_3 = "Kunder/Kund1/angry_3";
	public const string CUSTOMER_1_ANGRY_4 = "Kunder/Kund1/angry_4";
	public const string CUSTOMER_1_ANGRY_5 = "Kunder/Kund1/angry_5";
	
	public const string CUSTOMER_1_FRIGHT_1 = "Kunder/Kund1/fright_1";
	public const string CUSTOMER_1_FRIGHT_2 = "Kunder/Kund1/fright_2";
	public const string CUSTOMER_1_FRIGHT_3 = "Kunder/Kund1/fright_3";
	public const string CUSTOMER_1_FRIGHT_4 = "Kunder/Kund1/fright_4";
	public const string CUSTOMER_1_FRIGHT_5 = "Kunder/Kund1/fright_5";

	public const string CUSTOMER_1_HAPPY_1 = "Kunder/Kund1/happy_1";
	public const string CUSTOMER_1_HAPPY_2 = "Kunder/Kund1/happy_2";
	public const string CUSTOMER_1_HAPPY_3 = "Kunder/Kund1/happy_3";
	public const string CUSTOMER_1_HAPPY_4 = "Kunder/Kund1/happy_4";
	public const string CUSTOMER_1_HAPPY_5 = "Kunder/Kund1/happy_5";
	
	public const string CUSTOMER_1_SURPRISED_1 = "Kunder/Kund1/surprised_1";
	public const string CUSTOMER_1_SURPRISED_2 = "Kunder/Kund1/surprised_2";
	public const string CUSTOMER_1_SURPRISED_3 = "Kunder/Kund1/surprised_3";
	public const string CUSTOMER_1_SURPRISED_4 = "Kunder/Kund1/surprised_4";
	public const string CUSTOMER_1_SURPRISED_5 = "Kunder/Kund1/surprised_5";

	public const string CUSTOMER_1_TALK_1 = "Kunder/Kund1/talk_1";
	public const string CUSTOMER_1_TALK_2 = "Kunder/Kund1/talk_2";

	/*
	 * Customer 2 - Bespectacled chap
	 */
	public const string CUSTOMER_2_ANGRY_1 = "Kunder/Kund2/angry_1";
	/// <summary>
	/// Customer 2 has four angry, fright and surprised clips but five happy ones. An index range
	/// taken from customer 1 would therefore reach a path such as "Kunder/Kund2/angry_5" that has
	/// no constant here.
	/// </summary>
	public const string CUSTOMER_2_ANGRY_2 = "Kunder/Kund2/angry_2";
	public const string CUSTOMER_2_ANGRY_3 = "Kunder/Kund2/angry_3";
	public const string CUSTOMER_2_ANGRY_4 = "Kunder/Kund2/angry_4";

	public const string CUSTOMER_2_FRIGHT_1 = "Kunder/Kund2/fright_1";
	public const string CUSTOMER_2_FRIGHT_2 = "Kunder/Kund2/fright_2";
	public const string CUSTOMER_2_FRIGHT_3 = "Kunder/Kund2/fright_3";
	public const string CUSTOMER_2_FRIGHT_4 = "Kunder/Kund2/fright_4";

	public const string CUSTOMER_2_HAPPY_1 = "Kunder/Kund2/happy_1";
	public const string CUSTOMER_2_HAPPY_2 = "Kunder/Kund2/happy_2";
	public const string CUSTOMER_2_HAPPY_3 = "Kunder/Kund2/happy_3";
	public const string CUSTOMER_2_HAPPY_4 = "Kunder/Kund2/happy_4";
	public const string CUSTOMER_2_HAPPY_5 = "Kunder/Kund2/happy_5";

	public const string CUSTOMER_2_SURPRISED_1 = "Kunder/Kund2/surprised_1";
	public const string CUSTOMER_2_SURPRISED_2 = "Kunder/Kund2/surprised_2";
	public const string CUSTOMER_2_SURPRISED_3 = "Kunder/Kund2/surprised_3";
	public const string CUSTOMER_2_SURPRISED_4 = "Kunder/Kund2/surprised_4";

	public const string CUSTOMER_2_TALK_1 = "Kunder/Kund2/talk_1";
	public const string CUSTOMER_2_TALK_2 = "Kunder/Kund2/talk_2";

	/*
	 * Customer 3
	 */
	public const string CUSTOMER_3_ANGRY_1 = "Kunder/Kund3/angry_1";
	/// <summary>
	/// Customer 3 has five variants for every mood, the same counts as customer 1.
	/// </summary>
	public const string CUSTOMER_3_ANGRY_2 = "Kunder/Kund3/angry_2";
	public const string CUSTOMER_3_ANGRY_3 = "Kunder/Kund3/angry_3";
	public const string CUSTOMER_3_ANGRY_4 = "Kunder/Kund3/angry_4";
	public const string CUSTOMER_3_ANGRY_5 = "Kunder/Kund3/angry_5";

	public const string CUSTOMER_3_FRIGHT_1 = "Kunder/Kund3/fright_1";
	public const string CUSTOMER_3_FRIGHT_2 = "Kunder/Kund3/fright_2";
	public const string CUSTOMER_3_FRIGHT_3 = "Kunder/Kund3/fright_3";
	public const string CUSTOMER_3_FRIGHT_4 = "Kunder/Kund3/fright_4";
	public const string CUSTOMER_3_FRIGHT_5 = "Kunder/Kund3/fright_5";

	public const string CUSTOMER_3_HAPPY_1 = "Kunder/Kund3/happy_1";
	public const string CUSTOMER_3_HAPPY_2 = "Kunder/Kund3/happy_2";
	public const string CUSTOMER_3_HAPPY_3 = "Kunder/Kund3/happy_3";
	public const string CUSTOMER_3_HAPPY_4 = "Kunder/Kund3/happy_4";
	public const string CUSTOMER_3_HAPPY_5 = "Kunder/Kund3/happy_5";

	public const string CUSTOMER_3_SURPRISED_1 = "Kunder/Kund3/surprised_1";
	public const string CUSTOMER_3_SURPRISED_2 = "Kunder/Kund3/surprised_2";
	public const string CUSTOMER_3_SURPRISED_3 = "Kunder/Kund3/surprised_3";
	public const string CUSTOMER_3_SURPRISED_4 = "Kunder/Kund3/surprised_4";
	public const string CUSTOMER_3_SURPRISED_5 = "Kunder/Kund3/surprised_5";

	public const string CUSTOMER_3_TALK_1 = "Kunder/Kund3/talk_1";
	public const string CUSTOMER_3_TALK_2 = "Kunder/Kund3/talk_2";

	/*
	 * Customer 4
	 */
	public const string CUSTOMER_4_ANGRY_1 = "Kunder/Kund3/angry_1";
	public const string CUSTOMER_4_ANGRY_2 = "Kunder/Kund3/angry_2";
	public const string CUSTOMER_4_ANGRY_3 = "Kunder/Kund3/angry_3";
	public const string CUSTOMER_4_ANGRY_4 = "Kunder/Kund3/angry_4";

	public const string CUSTOMER_4_FRIGHT_1 = "Kunder/Kund3/fright_1";
	public const string CUSTOMER_4_FRIGHT_2 = "Kunder/Kund3/fright_2";
	public const string CUSTOMER_4_FRIGHT_3 = "Kunder/Kund3/fright_3";
	public const string CUSTOMER_4_FRIGHT_4 = "Kunder/Kund3/fright_4";
	public const string CUSTOMER_4_FRIGHT_5 = "Kunder/Kund3/fright_5";

	public const string CUSTOMER_4_HAPPY_1 = "Kunder/Kund3/happy_1";
	public const string CUSTOMER_4_HAPPY_2 = "Kunder/Kund3/happy_2";
	public const string CUSTOMER_4_HAPPY_3 = "Kunder/Kund3/happy_3";
	public const string CUSTOMER_4_HAPPY_4 = "Kunder/Kund3/happy_4";
	public const string CUSTOMER_4_HAPPY_5 = "Kunder/Kund3/happy_5";
	
	public const string CUSTOMER_4_SURPRISED_1 = "Kunder/Kund3/surprised_1";
	public const string CUSTOMER_4_SURPRISED_2 = "Kunder/Kund3/surprised_2";
	public const string CUSTOMER_4_SURPRISED_3 = "Kunder/Kund3/surprised_3";
	public const string CUSTOMER_4_SURPRISED_4 = "Kunder/Kund3/surprised_4";
	public const string CUSTOMER_4_SURPRISED_5 = "Kunder/Kund3/surprised_5";

	public const string CUSTOMER_4_TALK_1 = "Kunder/Kund3/talk_1";
	public const string CUSTOMER_4_TALK_2 = "Kunder/Kund3/talk_2";

	/*
	 * Paint
	 */
	public const string PAINT_COLOR_SELECT_1 = "Mala/Plums_valja_farg_1";
	/// <summary>
	/// Paint has two sets of three numbered selection variants plus one spray sound.
	/// </summary>
	public const string PAINT_COLOR_SELECT_2 = "Mala/Plums_valja_farg_2";
	public const string PAINT_COLOR_SELECT_3 = "Mala/Plums_valja_farg_3";
	public const string PAINT_SPRAY = "Mala/Spray";
	public const string PAINT_SPRAY_SELECT_1 = "Mala/Valja_spray_1";
	public const string PAINT_SPRAY_SELECT_2 = "Mala/Valja_spray_2";
	public const string PAINT_SPRAY_SELECT_3 = "Mala/Valja_spray_3";

	/* 
	 * Engine
	 */ 
	public const string ENGINE_GAS_SMALL_START = "Motorer/Bensinmotor_liten_start";
	/// <summary>
	/// Each engine has a start key and a running key, and each power type (gas, electric) has three
	/// sizes. So a car's sound needs two keys from the same size and power type.
	/// </summary>
	public const string ENGINE_GAS_SMALL_RUNNING = "Motorer/Bensinmotor_liten_tomgang";
	
	public const string ENGINE_GAS_BIG_START = "Motorer/Bensinmotor_mellan_start";
	public const string ENGINE_GAS_BIG_RUNNING = "Motorer/Bensinmotor_mellan_tomgang";

	public const string ENGINE_GAS_SUPER_START = "Motorer/Bensinmotor_stor_start";
	public const string ENGINE_GAS_SUPER_RUNNING = "Motorer/Bensinmotor_stor_tomgang";

	public const string ENGINE_ELECTRIC_SMALL_START = "Motorer/Elmotor_liten_start";
	public const string ENGINE_ELECTRIC_SMALL_RUNNING = "Motorer/Elmotor_liten_tomgang";
	
	public const string ENGINE_ELECTRIC_BIG_START = "Motorer/Elmotor_mellan_start";
	/// <summary>
	/// The electric engine keys follow the same start and running pairing as the gas keys.
	/// </summary>
	public const string ENGINE_ELECTRIC_BIG_RUNNING = "Motorer/Elmotor_mellan_tomgang";

	public const string ENGINE_ELECTRIC_SUPER_START = "Motorer/Elmotor_Stor_start";
	public const string ENGINE_ELECTRIC_SUPER_RUNNING = "Motorer/Elmotor_Stor_tomgang";

	/*
	 * Engine room / Hood
	 */
	public const string HOOD_POUR_OIL = "Motorrummet/Fylla_pa_olja_loop";
	/// <summary>
	/// Antifreeze and washer fluid pouring use the same path, so both keys load one clip.
	/// </summary>
	public const string HOOD_POUR_ANTIFREEZE = "Motorrummet/Fylla_pa_spolarvatska_loop";
	public const string HOOD_POUR_WASHER_FLUID = "Motorrummet/Fylla_pa_spolarvatska_loop";

	public const string HOOD_WINDSHIELD_SPRAY = "Motorrummet/Spola_spolarvatska_kort";
	public const string HOOD_WINDSHIELD_WIPE = "Motorrummet/Vindrutetorkare";

	public const string HOOD_SOFT_CAP_OPEN = "Motorrummet/Washer_liquid_lid_open";
	/// <summary>
	/// The hard cap keys point back into the general folder and load the same files as
	/// GENERAL_CAP_OPEN and GENERAL_CAP_CLOSE.
	/// </summary>
	public const string HOOD_HARD_CAP_OPEN = "Allmant/Oppna_tanklock";

	public const string HOOD_SOFT_CAP_CLOSE = "Motorrummet/Washer_liquid_lid_close";
	public const string HOOD_HARD_CAP_CLOSE = "Allmant/Stanga_tanklock";
	
	/// <summary>
	/// Turning the key on and off both load the GUI button press file that GUI_BUTTON_PRESS uses.
	/// </summary>
	public const string HOOD_TURN_KEY_ON = "GUI/Knapptryck_1";
	public const string HOOD_TURN_KEY_OFF = "GUI/Knapptryck_1";
	
	public const string HOOD_BATTERY_CHARGING = "Motorrummet/Battery_fill_loop";
	/// <summary>
	/// Battery charging is split into one file for the loop and one for its end.
	/// </summary>
	public const string HOOD_BATTERY_CHARGING_DONE = "Motorrummet/Battery_fill_end";

	public const string HOOD_GET_OIL_STICK = "Motorrummet/Get_oil_stick";
	/// <summary>
	/// Getting and dropping the oil stick are separate files.
	/// </summary>
	public const string HOOD_DROP_OIL_STICK = "Motorrummet/Drop_oil_stick";
	
	public const string HOOD_WRENCH = "Motorrummet/Skiftnyckel";

	/*
	 * Pump station
	 */
	public const string PUMP_GAS_STANDBY = "Pumpstationen/Bensin_tomgang";
	/// <summary>
	/// Each pump type has three keys: standby, fill and overfill. The gas and electric sets line up
	/// one to one.
	/// </summary>
	public const string PUMP_GAS_FILL = "Pumpstationen/Bensin_tanka";
	public const string PUMP_GAS_OVERFILL = "Pumpstationen/Bensin_for_mycket";

	public const string PUMP_ELECTRIC_STANDBY = "Pumpstationen/El_tomgang";
	public const string PUMP_ELECTRIC_FILL = "Pumpstationen/El_tanka";
	public const string PUMP_ELECTRIC_OVERFILL = "Pumpstationen/El_for_mycket";

	/*
	 * Race Crossing
	 */
	public const string RACE_CRASH_1 = "Raceing/Krasch_1";
	/// <summary>
	/// Six numbered crash variants. The racing folder name is spelt as it stands, and a path must
	/// match the asset's folder exactly.
	/// </summary>
	public const string RACE_CRASH_2 = "Raceing/Krasch_2";
	public const string RACE_CRASH_3 = "Raceing/Krasch_3";
	public const string RACE_CRASH_4 = "Raceing/Krasch_4";
	public const string RACE_CRASH_5 = "Raceing/Krasch_5";
	public const string RACE_CRASH_6 = "Raceing/Krasch_6";

	public const string RACE_WIN_1 = "Raceing/Race_win_1";
	/// <summary>
	/// Four win variants and, below, two start variants.
	/// </summary>
	public const string RACE_WIN_2 = "Raceing/Race_win_2";
	public const string RACE_WIN_3 = "Raceing/Race_win_3";
	public const string RACE_WIN_4 = "Raceing/Race_win_4";

	public const string RACE_START_1 = "Raceing/Race_start_1";
	public const string RACE_START_2 = "Raceing/Race_start_2";
	
	/// <summary>
	/// Four separate car sound files, each loaded on its own.
	/// </summary>
	public const string RACE_ACCEL = "Raceing/Racing_car_accel";
	public const string RACE_MAX = "Raceing/Racing_car_max";
	public const string RACE_ACCEL_MAX = "Raceing/Racing_car_accel_max";
	public const string RACE_DECEL = "Raceing/Racing_car_decel";

	/*
	 * Car horn
	 */
	public const string HORN_A_1 = "Tutor/Tuta_A_1";
	/// <summary>
	/// Horns are lettered A to G. A, B, E and G have two numbered variants, while C, D and F have
	/// one file each with no number. A key built as letter plus "_1" therefore only exists for some
	/// letters.
	/// </summary>
	public const string HORN_A_2 = "Tutor/Tuta_A_2";

	public const string HORN_B_1 = "Tutor/Tuta_B_1";
	public const string HORN_B_2 = "Tutor/Tuta_B_2";

	public const string HORN_C = "Tutor/Tuta_C";
	public const string HORN_D = "Tutor/Tuta_D";

	public const string HORN_E_1 = "Tutor/Tuta_E_1";
	public const string HORN_E_2 = "Tutor/Tuta_E_2";

	public const string HORN_F = "Tutor/Tuta_F";

	public const string HORN_G_1 = "Tutor/Tuta_G_1";
	public const string HORN_G_2 = "Tutor/Tuta_G_2";

	/*
	 * Car wash
	 */
	public const string WASH_BUBBLES = "Tvatta/Bubbelloop";
	/// <summary>
	/// Car wash has two sponge variants and two single sounds.
	/// </summary>
	public const string WASH_CAR_WASH = "Tvatta/Tvattborste";
	public const string WASH_SPONGE_1 = "Tvatta/Sponge_1";
	public const string WASH_SPONGE_2 = "Tvatta/Sponge_2";

	/// <summary>
	/// Builds the full path by plain concatenation, so any string works, not just the constants
	/// above. Resources.Load returns null when nothing is at that path, and the as cast gives null
	/// when the asset is not an AudioClip. In both cases an error with the full path is logged and
	/// null is returned, so callers must handle null.
	/// </summary>
	public static AudioClip Load(string key){
		AudioClip soundFile = Resources.Load(PATH + key) as AudioClip;
		
		if(soundFile == null){
			Debug.LogError("SFX.Load(): SoundFile is NULL! path: " + PATH + key);
		}
		
		return soundFile;
	}
}
}

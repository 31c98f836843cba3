/// <summary>
/// Events that GameController raises to every listener of GameController.onGameEvent.
/// </summary>
public enum GameEvent
{
	StartedUninterruptableRoutine,
	EndedUninterruptableRoutine,
	CarEnteredGarage,
	CustomerExited,
	CustomCarEnteredGarage,
	EnteredGarage,
	ShowStoreReward,
	ShowStoreRewardEnded,
	UpdateInventoryItems
}

/// <summary>
/// Whether an issue was told by the customer (Known), still hidden (Unknown) or found during the
/// work (Additional).
/// </summary>
public enum IssueStatus
{
	Known,
	Unknown,
	Additional
}

/// <summary>
/// The three replaceable body parts of a car; Unspecified when a part's name names none of them.
/// </summary>
public enum CarPartType
{
	Front,
	Middle,
	Back,
	Unspecified
}

/// <summary>
/// Gas and Combustion both name the petrol engine (CarEngine sets Combustion, Car tests Gas). Gas
/// comes first, so an engine whose name is unknown counts as petrol.
/// </summary>
public enum EngineType
{
	Gas,
	Combustion = Gas,
	Electric
}

public enum VehicleType
{
	Car
}

public enum DragDropEvent
{
	PickUp,
	Drag,
	Drop
}

/// <summary>
/// TwoFingerPickUp and TwoFingerDown are the same value: DragDropper raises the one and CarAddOn
/// waits for the other at the start of a two-finger gesture.
/// </summary>
public enum TwoFingerEvent
{
	TwoFingerPickUp,
	TwoFingerDown = TwoFingerPickUp,
	TwoFingerDrag,
	TwoFingerDrop
}

public enum RacingEvent
{
	CountDownStarted,
	RaceStarted,
	RaceCompleted
}

public enum ObjectAnimatorAction
{
	play,
	stop
}

public enum CustomerReactionEvent
{
	Frightened,
	Angry,
	Happy,
	Surprised,
	Complain
}

public enum CharacterReactionEvent
{
	Frightened,
	Goodbye,
	Happy,
	Hello,
	Poked,
	Surprised,
	LookLeft,
	LookForward,
	LookRight,
	Listen
}

/// <summary>
/// Neutral is first, so it is the outfit of scenes without one of their own.
/// </summary>
public enum CharacterOutfit
{
	Neutral,
	PumpScene,
	PaintScene,
	WashScene,
	SpareParts,
	AddonsScene,
	ExitScene,
	TireScene
}

public enum DoorType
{
	Entrance,
	Exit
}

/// <summary>
/// Inflate is first: the air pump starts inflating, as its mode field is never set before use.
/// </summary>
public enum AirPumpMode
{
	Inflate,
	Deflate
}

/// <summary>
/// PaintSceneLogic casts 0 to the normal brushes and 1 to the repeating (pattern) brushes.
/// </summary>
public enum BrushType
{
	Normal = 0,
	Repeating = 1
}

namespace ZENVEFEN
{
	/// <summary>
	/// The game's top-level states that GameStateManager switches between. None comes first, so a
	/// remembered state that was never set is None, which SwitchToState ignores.
	/// </summary>
	public enum GameState
	{
		None,
		MainMenu,
		Garage,
		Engine,
		Backyard,
		RaceTrackMenu,
		RaceTrack1,
		RaceTrack2,
		RaceTrack3,
		Credits
	}

	/// <summary>
	/// What an inventory scroll menu holds; it picks the icon prefab and the resource folder.
	/// </summary>
	public enum InventoryItemType
	{
		SparePart,
		Addon,
		Wheel
	}

	/// <summary>
	/// The numbers fix the scene of an issue (IssueManager.GetSceneForIssue): 0-1 pump, 2-3 tires,
	/// 4 paint, 5 wash, 6 accessories, 7-13 engine, 14 and above spare parts. IssueManager also
	/// casts 0..14 and 0..15 to IssueType, and an unset entry (0) is LowOnGas.
	/// </summary>
	public enum IssueType
	{
		LowOnGas = 0,
		LowCharge = 1,
		UnevenAirPressureFront = 2,
		UnevenAirPreasureBack = 3,
		Repaint = 4,
		WashCar = 5,
		WantsNewAddon = 6,
		LowOnMotorOil = 7,
		LowOnWindshieldWasherFluid = 8,
		LowOnCoolingFluid = 9,
		LowBatteryCharge = 10,
		BrokenEngine = 11,
		BrokenFanBelt = 12,
		JunkStuckInEngine = 13,
		ReplaceCarFront = 14,
		ReplaceCarMiddle = 15,
		ReplaceCarBack = 16
	}

	/// <summary>
	/// The customer-facing issues. The names build the bubble prefab paths
	/// ("IssueBubbles/IssueBubble" + name), so they keep their spelling.
	/// </summary>
	public enum MajorIssueType
	{
		OutOfPowerOrGassoling,
		EngineRoomTroubles,
		OutOfAirBackTire,
		OutOfAirFrontTire,
		WantsSpeceficAddOn,
		PaintJobb,
		CarWash
	}
}

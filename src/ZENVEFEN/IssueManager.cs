/*
 * Keeps the current customer's issues in two static lists: flat Issue entries, each tagged with a
 * scene and a fixed flag, and MajorIssue groups that bundle them. GenerateIssues builds random
 * groups for an engine type without storing them, and SetCurrentIssues installs lists. After that,
 * callers query unresolved issues, report fixes or additions, and spawn bubble prefabs from the
 * groups. Issue is a value type, so a fix is recorded by replacing list entries, and
 * ReportIssueFixed updates the flat list and the group copies together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZENVEFEN
{
	public class IssueManager : MonoBehaviour 
	{
		/// <summary>
		/// Tint for bubbles of resolved issues, set together with the pay flag.
		/// </summary>
		static Color customGreen = new Color(127f/255.0f , 170f/255.0f , 72f/255.0f , 1.0f);

		#region Variables
		/// <summary>
		/// Flat list of every issue. It stays null until a generator or SetCurrentIssues assigns
		/// it.
		/// </summary>
		static List<Issue> issues = null;
		/// <summary>
		/// Groups of issues, assigned by SetCurrentIssues. Several methods loop over it without a
		/// null check, so they need that call first.
		/// </summary>
		static List<MajorIssue> majorIssues = null;

		/// <summary>
		/// Assigned by GenerateSpecificIssuesForEngine.
		/// </summary>
		public static IssueType[] currentEngineIssues;

		#endregion

		#region PublicMethods
		/// <summary>
		/// True when every group's own flag is set; an empty group list also gives true.
		/// </summary>
		public static bool AllIssuesFixed()
		{
			bool _result = true;
			
			for(int i = 0; i < majorIssues.Count; i++)
			{
				if(!majorIssues[i].isFixed)
					_result = false;
			}
			
			return _result;
		}

		/// <summary>
		/// True when no group is flagged fixed. If some groups are fixed and some are not, both
		/// this and AllIssuesFixed return false.
		/// </summary>
		public static bool NoIssuesFixed()
		{
			bool _result = true;

			for(int i = 0; i < majorIssues.Count; i++)
			{
				if(majorIssues[i].isFixed)
					_result = false;
			}
			
			return _result;
		}
		#endregion
	
		#region StaticMethods
		/// <summary>
		/// Draws three values from a RandomPool and casts them to IssueType. It keeps those valid
		/// for a combustion engine, and the result replaces the flat list.
		/// </summary>
		public static void GenerateIssuesTest()
		{
			issues = new List<Issue>();
			int nrOfIssues = 3;
			RandomPool rNum = new RandomPool(15);
			for(int i = 0; i < nrOfIssues; i++)
			{
				IssueType _type = (IssueType)rNum.GetRandomNumber();
				if(IssueIsValid(_type, EngineType.Combustion))
					issues.Add(CreateIssue(_type, IssueStatus.Known, GetSceneForIssue(_type), false));
			}
		}

		/// <summary>
		/// Walks IssueType values 0 to 14, drops those IssueIsValid rejects for the engine, and
		/// stores the rest as the flat list. The returned list is that same stored list, so
		/// changing it changes the manager's state.
		/// </summary>
		public static List<Issue> GenerateSpecificIssues(EngineType engineType)
		{
			IssueType[] _issues = new IssueType[15];
			for(int i = 0; i < 15; i++)
			{
				_issues[i] = (IssueType)i;
			}

			issues = new List<Issue>();

			for(int i = 0; i < _issues.Length; i++)
			{
				if(IssueIsValid(_issues[i], engineType))
					issues.Add(CreateIssue(_issues[i], IssueStatus.Known, GetSceneForIssue(_issues[i]), false));
			}

			return issues;
		}

		/// <summary>
		/// Builds a fixed set of eight types and publishes the array as currentEngineIssues. It
		/// then rebuilds the flat list from that array as Known, unfixed issues.
		/// </summary>
		public static IssueType[] GenerateSpecificIssuesForEngine()
		{
			IssueType[] _issues = new IssueType[8];
			_issues[0] = IssueType.LowCharge;
			_issues[1] = IssueType.LowOnMotorOil;
			_issues[2] = IssueType.LowOnWindshieldWasherFluid;
			_issues[3] = IssueType.LowOnCoolingFluid;
			_issues[4] = IssueType.LowBatteryCharge;
			_issues[5] = IssueType.BrokenEngine;
			_issues[6] = IssueType.BrokenFanBelt;
			_issues[7] = IssueType.JunkStuckInEngine;

			currentEngineIssues = _issues;
			
			issues = new List<Issue>();
			
			for(int i = 0; i < _issues.Length; i++)
			{
				issues.Add(CreateIssue(_issues[i], IssueStatus.Known, GetSceneForIssue(_issues[i]), false));
			}
			
			return _issues;
		}
		
		/// <summary>
		/// Sixteen draws from a RandomPool, each added as an Additional issue already marked fixed.
		/// </summary>
		public static void GenerateResolvedIssuesTest()
		{
			issues = new List<Issue>();
			int nrOfIssues = 16;
			RandomPool rNum = new RandomPool(16);
			for(int i = 0; i < nrOfIssues; i++)
			{
				IssueType _type = (IssueType)rNum.GetRandomNumber();
				issues.Add(CreateIssue(_type, IssueStatus.Additional, GetSceneForIssue(_type), true));
			}

		}

		/// <summary>
		/// Integer Random.Range excludes the upper bound, so 1 to 3 group types are chosen. Each
		/// pick is removed from the candidates, so no type repeats; for example, picking CarWash
		/// first leaves six for the next draw.
		/// </summary>
		static List<MajorIssueType> GenerateMajorIssueTypes()
		{
			List<MajorIssueType> _allTypes = GetMajorIssuesTypeList();
			
			List<MajorIssueType> _generatedTypes = new List<MajorIssueType>();
			
			int _nrOfTypesToGenerate = Random.Range(1, 4);
			for(int i = 0; i < _nrOfTypesToGenerate; i++)
			{
				_generatedTypes.Add(_allTypes[Random.Range(0, _allTypes.Count)]);
				_allTypes.Remove(_generatedTypes[_generatedTypes.Count-1]);
			}
			
			return _generatedTypes;
		}

		static List<MajorIssueType> GetMajorIssuesTypeList()
		{
			return new List<MajorIssueType>{
				MajorIssueType.OutOfPowerOrGassoling,
				MajorIssueType.EngineRoomTroubles,
				MajorIssueType.OutOfAirBackTire,
				MajorIssueType.OutOfAirFrontTire,
				MajorIssueType.WantsSpeceficAddOn,
				MajorIssueType.PaintJobb,
				MajorIssueType.CarWash
			};
		}

		/// <summary>
		/// Returns a new list on each call, as does GetMajorIssuesTypeList, so removals made while
		/// drawing never carry over to later calls.
		/// </summary>
		static List<IssueType> EngineTroubleIssues()
		{
			return new List<IssueType>{
				IssueType.LowOnMotorOil,
				IssueType.LowOnWindshieldWasherFluid,
				IssueType.LowOnCoolingFluid,
				IssueType.LowBatteryCharge,
				IssueType.BrokenEngine,
				IssueType.BrokenFanBelt,
				IssueType.JunkStuckInEngine
			};
		}

		/// <summary>
		/// Stores the given references without copying. Later fixes and additions change these same
		/// list objects.
		/// </summary>
		public static void SetCurrentIssues(List<Issue> issuesList, List<MajorIssue> majorIssuesList)
		{
			issues = issuesList;
			majorIssues = majorIssuesList;
		}

		public static void GetCurrentIssues(out List<Issue> issuesList, out List<MajorIssue> majorIssuesList)
		{
			issuesList = issues;
			majorIssuesList = majorIssues;
		}

		/// <summary>
		/// Fills a fresh pair of lists and leaves the static state alone; pass the results to
		/// SetCurrentIssues to make them current. Each chosen group type appends its issues to the
		/// flat list and builds a group holding copies of them.
		/// </summary>
		public static void GenerateIssues(EngineType engineType, out List<Issue> issuesList, out List<MajorIssue> majorIssuesList)
		{
			List<MajorIssueType> _generatedTypes = GenerateMajorIssueTypes();
			
			issuesList = new List<Issue>();
			majorIssuesList = new List<MajorIssue>();
			
			foreach(MajorIssueType _genType in _generatedTypes)
			{
				if(_genType == MajorIssueType.OutOfPowerOrGassoling)
				{
					// Any engine other than Electric gets LowOnGas; Electric gets LowCharge
					// instead.
					if(IssueIsValid(IssueType.LowOnGas, engineType))
					{
						issuesList.Add(CreateIssue(IssueType.LowOnGas, IssueStatus.Known, GetSceneForIssue(IssueType.LowOnGas), false));
					}
					else
					{
						issuesList.Add(CreateIssue(IssueType.LowCharge, IssueStatus.Known, GetSceneForIssue(IssueType.LowCharge), false));
					}
					// The group's only member is the issue just appended. Because Issue is a
					// struct, this is a copy of the flat-list entry.
					majorIssuesList.Add(CreateMajorIssue(_genType, new List<Issue>{
						issuesList[issuesList.Count-1]
					}, false));
				}
				else if(_genType == MajorIssueType.EngineRoomTroubles)
				{
					// Picks 1 to 3 distinct engine issue types, drawn the same way as the group
					// types.
					int _nrOfEngineIssues = Random.Range(1, 4);
					
					List<IssueType> _allTypes = EngineTroubleIssues();
					List<IssueType> _generatedIssues = new List<IssueType>();
					
					for(int i = 0; i < _nrOfEngineIssues; i++)
					{
						
						_generatedIssues.Add(_allTypes[Random.Range(0, _allTypes.Count)]);
						_allTypes.Remove(_generatedIssues[_generatedIssues.Count-1]);
					}
					
					List<Issue> _mIssueList = new List<Issue>();
					
					foreach(IssueType _gI in _generatedIssues)
					{
						Issue _iss = CreateIssue(_gI, IssueStatus.Known, GetSceneForIssue(_gI), false);
						issuesList.Add(_iss);
						_mIssueList.Add(_iss);
					}
					
					majorIssuesList.Add(CreateMajorIssue(_genType, _mIssueList, false));
				}
				else if(_genType == MajorIssueType.OutOfAirBackTire)
				{
					issuesList.Add(CreateIssue(IssueType.UnevenAirPreasureBack, IssueStatus.Known, GetSceneForIssue(IssueType.UnevenAirPreasureBack), false));
					majorIssuesList.Add(CreateMajorIssue(_genType, new List<Issue>{
						issuesList[issuesList.Count-1]
					}, false));
				}
				else if(_genType == MajorIssueType.OutOfAirFrontTire)
				{
					issuesList.Add(CreateIssue(IssueType.UnevenAirPressureFront, IssueStatus.Known, GetSceneForIssue(IssueType.UnevenAirPressureFront), false));
					majorIssuesList.Add(CreateMajorIssue(_genType, new List<Issue>{
						issuesList[issuesList.Count-1]
					}, false));
				}
				else if(_genType == MajorIssueType.WantsSpeceficAddOn)
				{
					issuesList.Add(CreateIssue(IssueType.WantsNewAddon, IssueStatus.Known, GetSceneForIssue(IssueType.WantsNewAddon), false));
					// Add-on requests are customer issues and carry a random owned add-on name
					// from Database.bonusKatalogData.
					majorIssuesList.Add(CreateMajorIssue(_genType, new List<Issue>{
						issuesList[issuesList.Count-1]
					}, false, true, Database.bonusKatalogData.GetRandomOwnedAddonName()));
				}
				else if(_genType == MajorIssueType.PaintJobb)
				{
					issuesList.Add(CreateIssue(IssueType.Repaint, IssueStatus.Known, GetSceneForIssue(IssueType.Repaint), false));
					// Paint and wash groups are customer issues with an empty add-on name.
					majorIssuesList.Add(CreateMajorIssue(_genType, new List<Issue>{
						issuesList[issuesList.Count-1]
					}, false, true));
				}
				else if(_genType == MajorIssueType.CarWash)
				{
					issuesList.Add(CreateIssue(IssueType.WashCar, IssueStatus.Known, GetSceneForIssue(IssueType.WashCar), false));
					majorIssuesList.Add(CreateMajorIssue(_genType, new List<Issue>{
						issuesList[issuesList.Count-1]
					}, false, true));
				}
			}
		}

		/// <summary>
		/// LowOnGas is rejected for Electric and LowCharge for Combustion; every other pairing is
		/// valid.
		/// </summary>
		static bool IssueIsValid(IssueType issueType, EngineType engineType)
		{
			switch(issueType)
			{
			case IssueType.LowOnGas:
			{
				if(engineType == EngineType.Electric)
					return false;
				break;
			}
			case IssueType.LowCharge:
			{
				if(engineType == EngineType.Combustion)
					return false;
				break;
			}
			}

			return true;
		}

		public static List<Issue> GetFullIssuesList()
		{
			return issues;
		}

		/// <summary>
		/// Alias of ShowCustomerMajorIssues.
		/// </summary>
		public static float ShowCustomerIssues()
		{
			return ShowCustomerMajorIssues();
		}

		/// <summary>
		/// Spawns one bubble per group, each delayed one second more than the last. It returns the
		/// last delay step plus half a second: three groups get delays 0, 1 and 2 and return 3.5,
		/// and no groups return 0.5.
		/// </summary>
		public static float ShowCustomerMajorIssues()
		{
			GameObject _issueBubbleObject;

			float duration = 1.0f;
			float bubbleDelay = 0.0f;

			for(int i = 0; i < majorIssues.Count; i++)
			{
				// The power/gas group picks its prefab by whether it holds LowOnGas; every other
				// group names its prefab after its type.
				if(majorIssues[i].type == MajorIssueType.OutOfPowerOrGassoling)
				{
					if(majorIssues[i].issues.Exists(_issue => _issue.type == IssueType.LowOnGas))
					{
						_issueBubbleObject = (GameObject)Instantiate(Resources.Load("IssueBubbles/IssueBubbleOutOfGasoline"));
					}
					else
					{
						_issueBubbleObject = (GameObject)Instantiate(Resources.Load("IssueBubbles/IssueBubbleOutOfPower"));
					}
				}
				else
				{
					_issueBubbleObject = (GameObject)Instantiate(Resources.Load("IssueBubbles/IssueBubble"+majorIssues[i].type.ToString()));
				}
				IssueBubble _issueBubble = _issueBubbleObject.GetComponent<IssueBubble>();

				_issueBubble.addonName = majorIssues[i].addonName;

				//Check if resolved!
				bool _resoled = true;
				// Green and pay depend on all member issues being fixed. problemSolved instead
				// follows the group's own flag, which TrySolveMajorIssueReturnIfProgress sets once
				// all members are fixed.
				foreach(Issue _issue in majorIssues[i].issues)
				{
					if(!_issue.isFixed)
						_resoled = false;
				}

				if(_resoled)
				{
					_issueBubble.bubbleColor = customGreen;
					_issueBubble.pay = true;
				}

				_issueBubble.problemSolved = majorIssues[i].isFixed;

				_issueBubble.delay = bubbleDelay;

				// Bubbles are handed to the current car when one exists; otherwise they stay where
				// they spawned.
				if(Settings.currentCar != null)
				{
					Settings.currentCar.AddIssueBubble(_issueBubble.transform);
				}

				bubbleDelay += duration;
			}
			return bubbleDelay + 0.5f;
		}

		/// <summary>
		/// Spawns a bubble per group, three seconds apart. Each is shown for five seconds and moved
		/// 200 units along its local z. Here green and pay follow the group's own fixed flag, and
		/// the power/gas group uses the prefab named after its type.
		/// </summary>
		public static IssueBubble[] ShowCustomerIssuesFinal(Vector3 centerAroundPoint)
		{
			GameObject _issueBubbleObject;

			IssueBubble[] issueObjects = new IssueBubble[GetNrOfMajorIssues()];
			int _issueIndex = 0;
			float duration = 3.0f;
			float bubbleDelay = 0.0f;

			float toShow = 5.0f;

			foreach(MajorIssue _issue in majorIssues)
			{
				_issueBubbleObject = (GameObject)Instantiate(Resources.Load("IssueBubbles/IssueBubble"+_issue.type.ToString()));
				issueObjects[_issueIndex] = _issueBubbleObject.GetComponent<IssueBubble>();
				issueObjects[_issueIndex].issue = _issue.type;
				issueObjects[_issueIndex].delay = bubbleDelay;
				issueObjects[_issueIndex].ShowForSeconds(toShow);
				issueObjects[_issueIndex].problemSolved = _issue.isFixed;
				issueObjects[_issueIndex].addonName = _issue.addonName;
				issueObjects[_issueIndex].transform.Translate(0, 0, 200.0f);

				if(_issue.isFixed)
				{
					issueObjects[_issueIndex].bubbleColor = customGreen;
					issueObjects[_issueIndex].pay = true;
				}

				bubbleDelay += duration;
				_issueIndex++;
			}
			return issueObjects;
		}

		/// <summary>
		/// Returns the add-on name of the first unfixed add-on request, or "none" when there is no
		/// such request or no groups are set.
		/// </summary>
		public static string GetCurrentWantedAddonName()
		{
			string addonName = "none";
			if(majorIssues != null)
			{
				foreach(MajorIssue issue in majorIssues)
				{
					if(issue.type == MajorIssueType.WantsSpeceficAddOn && !issue.isFixed)
					{
						addonName = issue.addonName;
						break;
					}
				}
			}
			
			return addonName;
		}

		private static void ShowIssueResolvedBubbleAtPosition(Issue issue, Vector3 position, Vector3 tailRotation = new Vector3(), bool setTailGradiantToDark = true)
		{
			foreach(MajorIssue _issue in majorIssues)
			{
				foreach(Issue _iss in _issue.issues)
				{
					if(_iss.type == issue.type)
					{
						GameObject _issueSpeechBubbleObj = (GameObject)Instantiate(Resources.Load("IssueBubbles/IssueBubble"+_issue.type.ToString()));
						_issueSpeechBubbleObj.transform.position = position;

						if(tailRotation != Vector3.zero)
						{
							_issueSpeechBubbleObj.transform.FindChild("Bubbla/BubbleSplineTail").rotation = Quaternion.Euler(tailRotation);
							_issueSpeechBubbleObj.transform.FindChild("Bubbla/<Path1>").rotation = Quaternion.Euler(tailRotation);
						}

						IssueBubble _speechBubble = _issueSpeechBubbleObj.GetComponent<IssueBubble>();
						_speechBubble.issue = _issue.type;
						_speechBubble.addonName = _issue.addonName;
						_speechBubble.bubbleColor = customGreen;
						_speechBubble.problemSolved = _issue.isFixed;
						_speechBubble.additionalPosition = position;
						_speechBubble.setTailGradiantToDark = setTailGradiantToDark;
						_speechBubble.ShowForSeconds(3.0f);

						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the types of Known and Unknown issues in list order, whatever their fixed flag;
		/// Additional issues are left out. It counts first to size the array, then fills it. It
		/// gives null when the list is null or empty or has no such issues.
		/// </summary>
		public IssueType[] GetAllCustomerIssues()
		{
			if(issues != null && issues.Count > 0)
			{
				int _unresolvedIssuesCount = 0;
				foreach(Issue issue in issues)
				{
					if(issue.status == IssueStatus.Known || issue.status == IssueStatus.Unknown)
						_unresolvedIssuesCount++;
				}
			
				if(_unresolvedIssuesCount > 0)
				{
					int _unresolvedIssuesIndex = 0;
					IssueType[] issueTypes = new IssueType[_unresolvedIssuesCount];
					foreach(Issue issue in issues)
					{
						if(issue.status == IssueStatus.Known || issue.status == IssueStatus.Unknown)
						{
							issueTypes[_unresolvedIssuesIndex] = issue.type;
							_unresolvedIssuesIndex++;
						}
					}

					return issueTypes;
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the literal scene name that GetSceneForIssue gives engine issues.
		/// </summary>
		public static IssueType[] GetUnresolvedIssuesForEngineScene()
		{
			return GetUnresolvedIssuesForScene("Engine");
		}

		public IssueType[] GetUnresolvedIssuesForPumpingStation()
		{
			return GetUnresolvedIssuesForScene(SceneManager.PUMP_SCENE);
		}

		public IssueType[] GetUnresolvedIssuesForTireService()
		{
			return GetUnresolvedIssuesForScene(SceneManager.TIRE_SCENE);
		}

		public IssueType[] GetUnresolvedIssuesForSparePartsScene()
		{
			return GetUnresolvedIssuesForScene(SceneManager.SPARE_PARTS_SCENE);
		}	
		
		public IssueType[] GetUnresolvedIssuesForPaintingScene()
		{
			return GetUnresolvedIssuesForScene(SceneManager.PAINT_SCENE);
		}

		/// <summary>
		/// Two passes: count the unfixed issues whose scene matches, then fill an array of exactly
		/// that size. Only the fixed flag is checked, so Additional issues count too. Returns null,
		/// not an empty array, when nothing matches or no issues are set.
		/// </summary>
		private static IssueType[] GetUnresolvedIssuesForScene(string sceneName)
		{
			int _unresolvedIssuesCount = 0;
			
			if(issues != null)
			{
				for(int i = 0; i < issues.Count; i++)
				{
					if(issues[i].scene == sceneName)
					{
						if(!issues[i].isFixed)
							_unresolvedIssuesCount++;
					}
				}
			
				if(_unresolvedIssuesCount > 0)
				{
					IssueType[] issueTypes = new IssueType[_unresolvedIssuesCount];
					int _unresolvedIssuesIndex = 0;

					for(int i = 0; i < issues.Count; i++)
					{
						if(issues[i].scene == sceneName)
						{
							if(!issues[i].isFixed)
							{
								issueTypes[_unresolvedIssuesIndex] = issues[i].type;
								_unresolvedIssuesIndex++;
							}
						}
					}

					return issueTypes;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Maps by the enum's numeric value, so the order of the IssueType declarations matters.
		/// Values 0–1 go to pump, 2–3 to tire, 4 to paint, 5 to wash, 6 to accessory, 7–13 to
		/// "Engine", and 14 or above to spare parts. For example, 9 falls through to "Engine";
		/// negative values land on pump.
		/// </summary>
		static string GetSceneForIssue(IssueType _type)
		{
			int _typeNr = (int)_type;


			if(_typeNr < 2)
			{
				return SceneManager.PUMP_SCENE;
			}
			
			if(_typeNr >= 2 && _typeNr < 4)
			{
				return SceneManager.TIRE_SCENE;
			}

			if(_typeNr == 4)
			{
				return SceneManager.PAINT_SCENE;
			}
			
			if(_typeNr == 5)
			{
				return SceneManager.WASH_SCENE;
			}

			if(_typeNr == 6)
			{
				return SceneManager.ACCESSORY_SCENE;
			}

			if(_typeNr < 14)
			{
				return "Engine";
			}

			return SceneManager.SPARE_PARTS_SCENE;
		}

		private static Vector3[] GetPositionsForCustomerIssueBubbles(Vector3 centerAroundPoint)
		{
			int issueNr = GetNrofKnownCustomerIssues();
			print("nrof issues "+issueNr);
			if(issueNr > 0)
			{
				float step = 0.61086524f;
				float _maxAngle = step * (issueNr-1);
				float _startAngle = 0.78539820f + _maxAngle/2;

				float r1 = 150.0f;
				float speechBubbleDistanceFromCamera = Camera.main.transform.position.z + 20.0f;
				
				float x,y;
				float angle;

				Vector3[] outPos = new Vector3[issueNr];
				
				for(int i = 0; i < issueNr; i++)
				{
					angle = _startAngle - i*step;
					x = r1*Mathf.Cos(angle);
					y = r1*Mathf.Sin(angle);

					outPos[i] = new Vector3(x,y,speechBubbleDistanceFromCamera);
				}

				return outPos;
			}
			
			return null;
		}
		
		/// <summary>
		/// Zero when no groups are set.
		/// </summary>
		private static int GetNrOfMajorIssues()
		{
			if(majorIssues != null)
				return majorIssues.Count;
			
			return 0;
		}
		
		/// <summary>
		/// Counts only Known issues.
		/// </summary>
		private static int GetNrofKnownCustomerIssues()
		{
			int _knownIssueCount = 0;

			if(issues != null)
			{
				foreach(Issue _issue in issues)
				{
					if(_issue.status == IssueStatus.Known)
						_knownIssueCount++;
				}
			}

			return _knownIssueCount;
		}
		
		/// <summary>
		/// Does nothing when there are no issues, no current car, or a custom car. Only the first
		/// entry of the type is considered; if it is unfixed, it is replaced by a fixed copy. For a
		/// Known issue the groups are updated too, and happy reactions fire only when this
		/// completes a group. Every other outcome throws random reactions, including an unlisted
		/// type, an already fixed entry, an Additional entry or a partly done group.
		/// </summary>
		public static void ReportIssueFixed(IssueType issueType, Vector3 showBubbleAtPosition, Vector3 tailRotation = new Vector3(), bool setTailGradiantToDark = true)
		{
			if(issues != null && Settings.currentCar != null && !Settings.currentCar.IsCustomCar())
			{
				bool validIssue = false;

				for(int i = 0; i < issues.Count; i++)
				{
					if(issues[i].type == issueType)
					{
						if(!issues[i].isFixed)
						{
							print("Issue reported as fixed!");

							// Issue is a struct, so the list entry must be replaced rather than
							// edited in place.
							issues[i] = CreateIssue(issues[i].type, issues[i].status, issues[i].scene, true);
							
							if(issues[i].status == IssueStatus.Known)
							{
								MajorIssue _majorIssue = TrySolveMajorIssueReturnIfProgress(issueType);
								if(_majorIssue != null)
								{
									if(_majorIssue.isFixed)
									{		
										IssueBubble _issueBubble = Settings.currentCar.OnIssueFixed(_majorIssue.type);
										Settings.gameController.ThrowCustomerReactionEvent(CustomerReactionEvent.Happy, 0.5f);
										Settings.gameController.ThrowCharacterReactionEvent(CharacterReactionEvent.Happy, 0.75f);
										
										validIssue = true;
									}
								}
							}
						}
						break;
					}
				}

				if(!validIssue)
				{
					Settings.gameController.ThrowRandomReactionEvents();
				}
			}
		}

		/// <summary>
		/// Marks each matching member of every unfixed group as fixed and keeps the last group that
		/// matched. If that group has no unfixed member left, it is flagged fixed. Example: a group
		/// of LowOnMotorOil and BrokenFanBelt with the oil already fixed becomes fixed when
		/// BrokenFanBelt is reported. Returns null when no unfixed group contains the type.
		/// </summary>
		static MajorIssue TrySolveMajorIssueReturnIfProgress(IssueType issueType)
		{
			MajorIssue _result = null;
			foreach(MajorIssue majorIssue in majorIssues)
			{
				if(!majorIssue.isFixed)
				{
					for(int i = 0; i < majorIssue.issues.Count; i++)
					{
						if(majorIssue.issues[i].type == issueType)
						{
							majorIssue.issues[i] = CreateIssue(majorIssue.issues[i].type, majorIssue.issues[i].status, majorIssue.issues[i].scene, true);
							_result = majorIssue;
						}
					}
				}
			}

			if(_result != null && _result.issues != null)
			{
				bool _allFixed = true;
				
				foreach(MajorIssue m_issue in majorIssues)
				{
					if(m_issue == _result)
					{
						foreach(Issue _issue in m_issue.issues)
						{
							if(_issue.isFixed == false)
								_allFixed = false;
						}
					}
				}
				
				if(_allFixed)
					_result.isFixed = true;

				return _result;
			}

			return null;
		}
		
		/// <summary>
		/// Uses the same guard as ReportIssueFixed. A listed type is reopened if it was fixed,
		/// keeping its status. An unlisted type is appended as an unfixed Additional issue, and
		/// groups are not touched.
		/// </summary>
		public static void ReportIssueAdded(IssueType issueType)
		{
			if(issues != null && Settings.currentCar != null && !Settings.currentCar.IsCustomCar())
			{
				bool validIssue = false;
				
				for(int i = 0; i < issues.Count; i++)
				{
					if(issues[i].type == issueType)
					{
						validIssue = true;
						if(issues[i].isFixed)
						{
							print("Issue reported as not fixed!");
							issues[i] = CreateIssue(issues[i].type, issues[i].status, issues[i].scene, false);
						}
						break;
					}
				}
				
				if(!validIssue)
				{
					print("Issue reported as additional");
					issues.Add(CreateIssue(issueType, IssueStatus.Additional, GetSceneForIssue(issueType), false));
				}
			}
		}
		
		/// <summary>
		/// Removes the first Additional entry of the type, at most one per call; Known and Unknown
		/// entries are skipped.
		/// </summary>
		public static void RemoveIssue(IssueType issueType)
		{
			if(issues != null && Settings.currentCar != null && !Settings.currentCar.IsCustomCar())
			{
				for(int i = 0; i < issues.Count; i++)
				{
					if(issues[i].type == issueType)
					{
						if(issues[i].status == IssueStatus.Additional)
						{
							issues.RemoveAt(i);
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// True when an unfixed entry of the type exists. It is false when there are no issues, no
		/// current car, or the car is custom.
		/// </summary>
		public static bool IsThisAnIssue(IssueType issueType)
		{
			if(issues != null && Settings.currentCar != null && !Settings.currentCar.IsCustomCar())
			{
				
				foreach (Issue issue in issues) 
				{
					if(issue.type == issueType && !issue.isFixed)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The same check against the given list, with no car condition; a null list gives false.
		/// </summary>
		public static bool IsThisAnIssue(IssueType issueType, List<Issue> _issues)
		{
			if(_issues != null)
			{
				
				foreach (Issue issue in _issues) 
				{
					if(issue.type == issueType && !issue.isFixed)
						return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Fills all four fields of a struct value and returns it; callers use it to build
		/// replacement copies.
		/// </summary>
		static Issue CreateIssue(IssueType _type, IssueStatus _status, string _scene, bool _isFixed)
		{
			Issue newIssue;
			newIssue.type = _type;
			newIssue.status = _status;
			newIssue.scene = _scene;
			newIssue.isFixed = _isFixed;
			
			return newIssue;
		}
		
		/// <summary>
		/// By default a group is not a customer issue and has an empty add-on name.
		/// </summary>
		static MajorIssue CreateMajorIssue(MajorIssueType _type, List<Issue> _issues, bool _isFixed, bool _isCustomerIssue = false, string _addOnName = "")
		{
			return new MajorIssue(){isCustomerIssue = _isCustomerIssue, type = _type, issues = _issues, isFixed = _isFixed, addonName = _addOnName};
		}

		/// <summary>
		/// Afterwards the group list is null again, so SetCurrentIssues must run before any method
		/// that loops over it.
		/// </summary>
		public static void Reset()
		{
			issues = null;
			majorIssues = null;
		}

		/// <summary>
		/// EngineRoomTroubles has no case and gives null.
		/// </summary>
		public static string GetSceneForIssue(MajorIssueType issueType)
		{
			switch(issueType)
			{
			case MajorIssueType.CarWash:
			{
				return SceneManager.WASH_SCENE;
			}
			case MajorIssueType.OutOfAirBackTire:
			{
				return SceneManager.TIRE_SCENE;
			}
			case MajorIssueType.OutOfAirFrontTire:
			{
				return SceneManager.TIRE_SCENE;
			}
			case MajorIssueType.OutOfPowerOrGassoling:
			{
				return SceneManager.PUMP_SCENE;
			}
			case MajorIssueType.PaintJobb:
			{
				return SceneManager.PAINT_SCENE;
			}
			case MajorIssueType.WantsSpeceficAddOn:
			{
				return SceneManager.ACCESSORY_SCENE;
			}
			}

			return null;
		}
		#endregion
	}
}

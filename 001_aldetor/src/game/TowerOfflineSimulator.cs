/*
 * Estimates what a tower earned while the game was closed and where each ship's production round
 * stood when the player returned. Simulate takes the time since the suspend state's leave time and
 * loads the saved per-floor ship progress. It then works through the time settings in the order
 * they were added, with any double-income window applied first. Each setting covers a capped slice
 * of the remaining time, and processWithSettings advances every bought ship on every claimed floor
 * by that slice through calcShipProgress. Credits from all slices add up in offlineCredits, and
 * the final progress is read back through State.
 */
using System;
using System.Text;
using System.Collections.Generic;

using aldetor.balancing;
using aldetor.crewmember;
using aldetor.transactions.db;

using aldetor.util;
namespace aldetor.game
{
	 public class TowerOfflineSimulator
	 {
		  public class SettingEntry
		  {
				public TimeSpan timespan;
				public float factor;
		  }

		  private TowerBalancing towerBalancing;
		  private StringBuilder logText = new StringBuilder();


		  /// <summary>
		  /// Simulate uses this up setting by setting and leaves it reduced or zero, so a later run
		  /// starts from what is left unless SetDoubleIncomeDuration is called again.
		  /// </summary>
		  private TimeSpan doubleIncomeDuration = TimeSpan.Zero;
		  /// <summary>
		  /// Settings are processed in the order AddTimeSetting was called. Offline time beyond the
		  /// sum of all timespans earns nothing, because Simulate drops whatever is left after the
		  /// last setting.
		  /// </summary>
		  private List<SettingEntry> settings = new List<SettingEntry>();

		  /// <summary>
		  /// Keyed by floor number; each value holds one fraction of a production round per bought
		  /// ship.
		  /// </summary>
		  private Dictionary<int, float[]> progress = new Dictionary<int, float[]>();

		  private TimeSpan offlineTime;
		  private double offlineCredits;

		  public TowerOfflineSimulator(TowerBalancing _balancing)
		  {
				towerBalancing = _balancing;
		  }
		  public void SetDoubleIncomeDuration(TimeSpan _duration)
		  {
				doubleIncomeDuration = _duration;
		  }
		  public void AddTimeSetting(TimeSpan _timespan, float _factor)
		  {
				SettingEntry se = new SettingEntry();
				se.timespan = _timespan;
				se.factor = _factor;

				settings.Add(se);
		  }

		  public TimeSpan OfflineTime { get { return offlineTime; } }
		  public double OfflineCredits { get { return offlineCredits; } }
		  public TowersTowerSuspendState State
		  {
				get
				{
					 TowersTowerSuspendState state = new TowersTowerSuspendState();

					 foreach (var p in progress)
					 {
						  state.GetFloor(p.Key).SetProgress(p.Value);
					 }

					 return state;
				}
		  }


		  /// <summary>
		  /// progress is the fraction of the current round already done, and duration is seconds
		  /// per round; autoUnload lets the ship start new rounds by itself.
		  /// </summary>
		  public class ShipProductionData
		  {
				public float progress;
				public double creditsPerRound;
				public double duration;
				public bool autoUnload;
		  }

		  public class ShipProductionResult
		  {
				public float progress;
				public int completions;
				public double creditsEarned;
		  }

		  /// <summary>
		  /// Runs one slice of min(_seconds, _timeCap) seconds for every bought ship on every
		  /// claimed floor, multiplies the slice's credits by _factor and adds them to
		  /// offlineCredits. It returns the new progress, and _timeLeft gets the seconds not yet
		  /// used. Unclaimed floors are left out of the returned map, so any progress saved for
		  /// them is dropped.
		  /// </summary>
		  private Dictionary<int, Single[]> processWithSettings(Dictionary<int, float[]> _state, double _seconds, TimeSpan _timeCap, float _factor, out double _timeLeft)
		  {
				double actualSeconds = Math.Min(_seconds, _timeCap.TotalSeconds);

				logText.AppendLine("Processing OfflineProgress with timecap: " + _timeCap.TimespanToShortFormatedString() + " with Factor: " + _factor);
				logText.AppendLine("Time capped to: " + TimeSpan.FromSeconds(actualSeconds).TimespanToShortFormatedString());

				double creditsEarned = 0;

				var newProgress = new Dictionary<int, float[]>();
				int floorCount = towerBalancing.FloorCount;
				var tower = TransactionDBManager.Instance.Towers.GetTower(towerBalancing.Id);
				for (int floor = 1; floor <= floorCount; floor++)
				{
					 var floorBalancing = towerBalancing.GetFloor(floor);
					 var floorState = tower.GetFloor(floor);
					 if (floorState.IsClaimed)
					 {
						  var shipProgress = new float[0];
						  if (_state.ContainsKey(floor))
						  {
								shipProgress = _state[floor];
						  }

						  int shipCount = floorBalancing.MaxShipCount;

						  var shipNewProgress = new List<float>();

						  logText.AppendLine("# Calculating Floor " + floor);
						  for (int ship = 0; ship < shipCount; ship++)
						  {
								if (floorState.HasBoughtShip(ship))
								{
									 bool isAssigned = floorState.HasAssignedCrewMember(ship);

									 // The BonusLevel boost is cast to int, so a fractional boost
									 // is truncated; for example, 2.7 adds two levels.
									 int shipLevel = floorState.Level + (int) CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.BonusLevel, towerBalancing.Id, floor, ship);
									 var shipBalancing = floorBalancing.GetBalancing(shipLevel);

									 float durationBonus = CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.Duration, towerBalancing.Id, floor, ship);
									 float incomeBonus = CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.OfflineIncome, towerBalancing.Id, floor, ship);

									 var data = new ShipProductionData();
									 // A duration bonus of 0.25 turns a 60 s round into 75 s, and
									 // an income bonus of 0.5 turns 100 credits per round into
									 // 150.
									 data.duration = shipBalancing.ProductionTime * (1 + durationBonus);
									 data.autoUnload = isAssigned;
									 data.creditsPerRound = shipBalancing.ProductionRate * (1 + incomeBonus);

									 logText.AppendLine("  - Ship " + ship);
									 logText.AppendLine("    - LevelBonus: " + (shipLevel - floorState.Level) + "  Duration: " + data.duration.ToString("0.00") + "(" + (durationBonus*100).ToString("0.00") + "%)" + "  Income: " + data.creditsPerRound.DoubleToFormatedString() + "(" + (incomeBonus*100).ToString("0.00") + "%)");
									 
									 // Saved progress is matched by ship index; a missing entry
									 // leaves progress at zero.
									 if (ship < shipProgress.Length)
									 {
										  data.progress = shipProgress[ship];
									 }

									 var calculatedProgress = calcShipProgress(data, actualSeconds);

									 creditsEarned += calculatedProgress.creditsEarned;

									 shipNewProgress.Add(calculatedProgress.progress);

									 logText.AppendLine("    - Start Progress: " + data.progress + "  Completions: " + calculatedProgress.completions + "  Reward: " + calculatedProgress.creditsEarned.DoubleToFormatedString() + "  new Progress: " + calculatedProgress.progress);
								}
						  }

						  newProgress.Add(floor, shipNewProgress.ToArray());
					 }
				}
				double finalCredits = creditsEarned * _factor;

				logText.AppendLine("Result:  credits: " + creditsEarned.DoubleToFormatedString() + "  factor: " + _factor + "  final credits: " + finalCredits.DoubleToFormatedString());

				offlineCredits += finalCredits;

				_timeLeft = _seconds - actualSeconds;
				return newProgress;
		  }


		  /// <summary>
		  /// Each slice starts from the progress the previous slice returned. Example: 5 h offline,
		  /// settings 2 h at 1.0 then 10 h at 0.5, and 3 h of double income. The first setting runs
		  /// 2 h at 2.0 and leaves 1 h of double income. The second runs 1 h at 1.0 and then the
		  /// remaining 2 h at 0.5.
		  /// </summary>
		  public void Simulate(DateTime _now, TowersTowerSuspendState _suspendState)
		  {
				offlineCredits = 0;
				progress.Clear();

				// offlinetime
				offlineTime = _now.Subtract(_suspendState.LeaveTime);

				logText.AppendLine("Calcualting OfflineProgress for Tower: " + towerBalancing.Id + "  Time: " + offlineTime.TimespanToShortFormatedString());

				// progress
				var state = getState(_suspendState);

				double secondsLeft = offlineTime.TotalSeconds;
				for (int i = 0; i < settings.Count; i++)
				{
					 double newSecondsLeft = 0;

					 Dictionary<int, float[]> newState;

					 var stepSetting = settings[i];
					 // The double-income window ends inside this setting, so the setting is split
					 // into a doubled part and a normal part. A window exactly equal to the
					 // timespan goes to the else branch and drops to zero there.
					 if (doubleIncomeDuration.Ticks < stepSetting.timespan.Ticks)
					 {
						  if (doubleIncomeDuration.Ticks > 0)
						  {
								// double factor for some timespan
								newState = processWithSettings(state, secondsLeft, doubleIncomeDuration, stepSetting.factor * 2f, out newSecondsLeft);
								state = newState;
								secondsLeft = newSecondsLeft;

								// The normal part is capped at what is left of this setting's
								// timespan after the doubled part.
								newState = processWithSettings(state, secondsLeft, stepSetting.timespan.Subtract(doubleIncomeDuration), stepSetting.factor, out newSecondsLeft);
						  }
						  else
						  {
								// no double factor
								newState = processWithSettings(state, secondsLeft, stepSetting.timespan, stepSetting.factor, out newSecondsLeft);
						  }

						  doubleIncomeDuration = TimeSpan.Zero;
					 }
					 else
					 {
						  // double
						  newState = processWithSettings(state, secondsLeft, stepSetting.timespan, stepSetting.factor * 2f, out newSecondsLeft);

						  doubleIncomeDuration = doubleIncomeDuration.Subtract(stepSetting.timespan);
					 }

					 state = newState;
					 secondsLeft = newSecondsLeft;
				}

				// save final progress
				progress = state;

				logText.AppendLine("Final crdits: " + offlineCredits);

				log.Debug(logText.ToString());
		  }

		  /// <summary>
		  /// Floors 1 to FloorCount whose suspend state returns null get no entry.
		  /// </summary>
		  private Dictionary<int, float[]> getState(TowersTowerSuspendState _suspendState)
		  {
				var state = new Dictionary<int, float[]>();
				int floorCount = towerBalancing.FloorCount;
				for (int floor = 1; floor <= floorCount; floor++)
				{
					 TowersTowerFloorSuspendState floorState = _suspendState.GetFloor(floor);
					 if (floorState != null)
						  state.Add(floor, floorState.GetProgress());
				}

				return state;
		  }

		  /// <summary>
		  /// Example: duration 60, progress 0.5 and 200 s give a rest time of 30 s, which is one
		  /// completion with 170 s left. With autoUnload, floor(170/60) = 2 more rounds follow, and
		  /// progress becomes 50/60 ≈ 0.83, so credits are 3 × creditsPerRound.
		  /// </summary>
		  private ShipProductionResult calcShipProgress(ShipProductionData _ship, double _secondsLeft)
		  {
				var result = new ShipProductionResult();

				result.progress = _ship.progress;

				// A round already under way is finished first. If it cannot be finished in the
				// time left, progress advances and the method returns with zero credits.
				if (_ship.progress > 0.0f && _secondsLeft > 0)
				{
					 Double restTime = _ship.duration * (1.0f - _ship.progress);

					 if (restTime <= _secondsLeft)
					 {
						  result.completions += 1;
						  _secondsLeft -= restTime;
						  result.progress = 0f;
					 }
					 else
					 {
						  result.progress = (float) (_ship.progress + (_secondsLeft / _ship.duration));
						  return result;
					 }
				}

				// Without autoUnload a ship stops after finishing its partial round, and a ship at
				// exactly zero progress earns nothing.
				if (_secondsLeft > 0 && _ship.autoUnload)
				{
					 int completions = (int) Math.Floor(_secondsLeft / _ship.duration);

					 result.completions += completions;
					 _secondsLeft -= _ship.duration * completions;
					 result.progress = (float) (_secondsLeft / _ship.duration);
				}

				result.creditsEarned = result.completions * _ship.creditsPerRound;

				return result;
		  }

		  private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowerOfflineSimulator), false);
	 }
}

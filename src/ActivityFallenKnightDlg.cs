/*
 * Drives the fallen knight event dialog. OnShow subscribes to a once-per-second tick and to
 * activity data updates, then runs one tick, shows the knight image, chooses a panel and sets the
 * difficulty. ShowFirstEntryPanel picks between the unstarted/over view and the started view from
 * knightData flags and alliance membership. Inside the started view, the ongoing panel appears
 * while an invasion runs for an alliance member. Otherwise the able-to-start panel appears, and
 * its title-4-and-up variant shows the difficulty hint. Each tick refreshes the timers and wave
 * details and can switch panels as the state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using System;
using UI;

    public class ActivityFallenKnightDlg : UI.Dialog
    {
        public GameObject AbleToStartR4;
        public GameObject AbleToStartR123;
        public GameObject AbleToStartPanel;
        public GameObject OnGoingPanel;
        public Icon KnightIcon;
        public UILabel EventUnstartLabel;
        public UILabel EventOverLabel;
        public UILabel UnstartOrOverTimeLabel;
        public UILabel StartedOrGoingTimeLabel;
        public UILabel DifficultyLevelLabel;
        public UILabel R4HintInfoLabel;
        public UILabel FallenKnightWaves;
        public UILabel FallenKnightRemainedWaves;
        public UILabel NextFallenKnightAppearTime;
        public UILabel DifficultyHintInfoLabel;
        public UILabel KnightLocationX;
        public UILabel KnightLocationY;
        public UILabel FallenKnightName;
        public UILabel FallenKnightTroopConut;

        /// <summary>
        /// currentDifficultyLevel is the value sent by BeginToEngage, and selectableMaxDifficulty
        /// caps IncreaseDifficultyLevel. UpdateCurrentDifficulty is the only method that changes
        /// the cap.
        /// </summary>
        int currentDifficultyLevel = 1;
        int selectableMaxDifficulty = 1;
        long alliancePoints;
        int internalId;

        Transform UnStartOrOverParent;
        Transform StartedOrGoingParent;

        public class Params : Dialog.DialogParameter
        {
            public int internalId;
        }

        public override void OnCreate(UI.UIControler.UIParameter orgParam)
        {
            base.OnCreate(orgParam);
            // The parents are cached because the panel methods toggle these containers rather than
            // the labels themselves.
            UnStartOrOverParent = EventUnstartLabel.transform.parent;
            StartedOrGoingParent = AbleToStartPanel.transform.parent;
        }

        public override void OnShow(UIControler.UIParameter orgParam)
        {
            base.OnShow(orgParam);
            Params knightParam = orgParam as Params;
            // Without a Params argument, internalId keeps its previous value.
            if (knightParam != null)
                internalId = knightParam.internalId;

            AddEventHandler();
			ExecuteInSecond();
            ShowKnightTexture();
            ShowFirstEntryPanel();
            ShowSelectableMaxDiff();
        }

        public override void OnHide(UIControler.UIParameter orgParam)
        {
            base.OnHide(orgParam);
            RemoveEventHandler();
        }

        public void ShowFirstEntryPanel()
        {
            // isInvadeFinished is false for anyone outside an alliance. Such players see the start
            // view while the activity runs, unless it is forbidden.
            if ((ActivityManager.Intance.knightData.isActivity && !isInvadeFinished()) || (ActivityManager.Intance.knightData.isActivityAbleToStart))
            {
				if (!ActivityManager.Intance.knightData.isActivityForbidden) {
                	ShowEventStartPanel ();
				} else {
                	ShowEventUnstartPanel ();
				}
            } else
            {
                ShowEventUnstartPanel();
            }
        }

        public void ShowEventUnstartPanel()
        {
            UnStartOrOverParent.gameObject.SetActive(true);
            StartedOrGoingParent.gameObject.SetActive(false);

			// The "over" label is used when the alliance's invasion has finished or the event is
			// forbidden. Otherwise the "not started" label is shown.
			if ((ActivityManager.Intance.knightData.isActivity && isInvadeFinished ()) || ActivityManager.Intance.knightData.isActivityForbidden) {
                EventUnstartLabel.gameObject.SetActive(false);
                EventOverLabel.gameObject.SetActive(true);
            } else
            {
                EventUnstartLabel.gameObject.SetActive(true);
                EventOverLabel.gameObject.SetActive(false);
            }
        }

        public void ShowEventStartPanel()
        {
            UnStartOrOverParent.gameObject.SetActive(false);
            StartedOrGoingParent.gameObject.SetActive(true);

            if (ActivityManager.Intance.knightData.isActivity && !isInvadeFinished() && isJoinedInAlliance())
            {
                ShowOnGoingPanel();
            } else
            {
                ShowAbleToStartPanel();
            }
        }

        public void ShowAbleToStartPanel()
        {
            OnGoingPanel.SetActive(false);
            AbleToStartPanel.SetActive(true);

            // Members whose alliance title is 4 or higher get the AbleToStartR4 panel and the
            // difficulty hint. Everyone else gets AbleToStartR123.
            if (PlayerData.inst.allianceData != null && PlayerData.inst.allianceData.members != null && PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid) != null && (PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid).title >= 4))
            {
                AbleToStartR4.SetActive(true);
                AbleToStartR123.SetActive(false);
                UpdateCurrentDifficulty();
            } else {
                AbleToStartR4.SetActive(false);
                AbleToStartR123.SetActive(true);
            }
        }

        public void ShowOnGoingPanel()
        {
            OnGoingPanel.SetActive(true);
            AbleToStartPanel.SetActive(false);
        }

        public void ShowKnightTexture()
        {
            IconData iconData = new IconData("Texture/Events/fallen_knight_image_big", string.Empty, new string[] { string.Empty });
            KnightIcon.FeedData(iconData);
        }

        public void ShowSelectableMaxDiff()
        {
            currentDifficultyLevel = GetSelectableMaxDifficulty();
            DifficultyLevelLabel.text = currentDifficultyLevel.ToString();
        }

        public void BeginToEngage()
        {
            UIManager.inst.OpenPopup("Activity/StartConfirmationPopup", new ActivityFallenKnightStartPopup.Parameter() { difficluty = currentDifficultyLevel });
        }

        public void ViewRewardsBtnPressed()
        {
            UIManager.inst.OpenDlg("Activity/FallenKnightRewardsDetailDlg", null, true, true, true);
        }

        public void GotoFallenKnightDispatchLocation()
        {
        				// The dialog closes before the map moves to the knight's current tile.
        				UIManager.inst.CloseDlg (null);
            LPTile tile = new LPTile();
            tile.k = ActivityManager.Intance.knightData.curCoordinate.K;
            tile.x = ActivityManager.Intance.knightData.curCoordinate.X;
            tile.y = ActivityManager.Intance.knightData.curCoordinate.Y;
            LinkerHub.Instance.LHGotoTile(tile);
        }

        public void OnBattleDetailsBtnClick()
        {
            UIManager.inst.OpenDlg("Alliance/AllianceWarMainDlg", new AllianceWar_MainDlg.Parameter() { selectType = AllianceWar_MainDlg.Parameter.SelectType.knight }, true, true, true);
        }

        public void IncreaseDifficultyLevel()
        {
            // The check is for equality only, so stepping stops when the level reaches
            // selectableMaxDifficulty.
            if (currentDifficultyLevel == selectableMaxDifficulty) {
                return;
            }
            currentDifficultyLevel++;
            DifficultyLevelLabel.text = currentDifficultyLevel.ToString();
        }

        public void DecreaseDifficultyLevel()
        {
            // Decrementing and then undoing below 1 makes 1 the floor.
            currentDifficultyLevel--;
            if (currentDifficultyLevel < 1) {
                currentDifficultyLevel++;
            }
            DifficultyLevelLabel.text = currentDifficultyLevel.ToString();
        }

        private bool isInvadeFinished()
        {
            return (isJoinedInAlliance () && ActivityManager.Intance.knightData.isFinished);
        }

        private bool isJoinedInAlliance()
        {
            return PlayerData.inst.allianceData != null && PlayerData.inst.allianceData.members != null && PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid) != null;
        }

        /// <summary>
        /// Walks the difficulty list in list order, comparing the alliance top score with each
        /// RequireScore. With thresholds 0, 100 and 300 for IDs "1" to "3", a score of 150 passes 0
        /// and 100, is below 300, and returns 3-1=2. A score of exactly 100 returns 2. A score of
        /// 500 passes all three and returns Count, 3. A score below the first threshold returns
        /// that ID minus 1. A non-numeric ID makes int.Parse throw FormatException.
        /// </summary>
        private int GetSelectableMaxDifficulty()
        {
            alliancePoints = ActivityManager.Intance.knightData.topScore;
            List<FallenKnightDifficultInfo> diffInfoList = ConfigManager.inst.DB_FallenKnightDifficult.GetFallenKnightDifficultList();
            for (int i = 0; i < diffInfoList.Count; i++) {
                if (alliancePoints == diffInfoList[i].RequireScore) {
                    return int.Parse(diffInfoList[i].ID);
                } else if (alliancePoints < diffInfoList[i].RequireScore) {
                    return int.Parse(diffInfoList[i].ID) - 1;
                }
            }
            return diffInfoList.Count;
        }

        private void UpdateCurrentDifficulty()
        {
            int requiredMinDifficulty;
            long requiredScoreToMaxDifficulty = 0;
            List<FallenKnightDifficultInfo> diffInfoList = ConfigManager.inst.DB_FallenKnightDifficult.GetFallenKnightDifficultList();
            selectableMaxDifficulty = GetSelectableMaxDifficulty();
            if (selectableMaxDifficulty < diffInfoList.Count) {
                // selectableMaxDifficulty is used as a zero-based index, so it points at the entry
                // after the current maximum. With a maximum of 2, index 2 is level 3, and the hint
                // reads 2, 3 and that level's RequireScore.
                requiredScoreToMaxDifficulty = diffInfoList[selectableMaxDifficulty].RequireScore;
                requiredMinDifficulty = int.Parse(diffInfoList[selectableMaxDifficulty].ID);
            } else {
                // At or past the last entry there is no higher level, so the "max" hint is chosen
                // below.
                requiredMinDifficulty = selectableMaxDifficulty;
            }

            if (selectableMaxDifficulty < requiredMinDifficulty) {
                DifficultyHintInfoLabel.text = string.Format(Utils.XLAT("event_difficulty_description"), selectableMaxDifficulty, requiredMinDifficulty, requiredScoreToMaxDifficulty);
            } else {
                DifficultyHintInfoLabel.text = string.Format(Utils.XLAT("event_difficulty_max_description"), selectableMaxDifficulty);
            }
        }

        private void AddEventHandler()
        {
			Oscillator.Instance.secondEvent += ExecuteInSecond;
            ActivityManager.Intance.onActivityDataUpdate += OnActivityDataUpdate;
        }

        private void RemoveEventHandler()
        {
			// When Oscillator reports unavailable, its Instance is not touched, but the activity
			// handler is still removed.
			if (Oscillator.IsAvailable) {
				Oscillator.Instance.secondEvent -= ExecuteInSecond;
			}
			ActivityManager.Intance.onActivityDataUpdate -= OnActivityDataUpdate;
        }

        private void OnActivityDataUpdate()
        {
            ShowFirstEntryPanel();
        }

        /// <summary>
        /// The default argument lets this serve both as the tick handler and as a direct call from
        /// OnShow.
        /// </summary>
        private void ExecuteInSecond(int time = 0)
        {
			var paraDic = new Dictionary<string, string>();
			// Seconds until the event window ends. The final 12 hours are taken off for the
			// displayed "finishes" time, so shownRemainTime is the time left before that last
			// stretch; e.g. 50000 s left gives 6800 s shown.
			int remainTime = ActivityManager.Intance.knightData.endTime - NetServerTime.inst.ServerTimestamp;
			int twelveHours = 12 * 3600;
			int shownRemainTime = remainTime - twelveHours;
            // This is the same condition ShowFirstEntryPanel uses for the start view.
            if (((ActivityManager.Intance.knightData.isActivity && !isInvadeFinished()) || ActivityManager.Intance.knightData.isActivityAbleToStart) && !ActivityManager.Intance.knightData.isActivityForbidden)
            {
				if (remainTime > 0) {

					if (ActivityManager.Intance.knightData.isActivity && isJoinedInAlliance() ) {
						// For an alliance member during an invasion, the timer counts down to
						// activityTime plus the total invasion time instead of the end of the
						// event window.
						remainTime = ActivityManager.Intance.knightData.activityTime + ActivityManager.Intance.knightData.GetFallenKnightTotalInvadeTime () - NetServerTime.inst.ServerTimestamp;
						paraDic.Add("0", Utils.FormatTime(remainTime, true, false));
						StartedOrGoingTimeLabel.text = ScriptLocalization.GetWithPara("event_fallen_knight_siege_timer", paraDic, true);
					} else {
						// In the last 12 hours shownRemainTime is negative, so it is clamped to
						// zero.
						paraDic.Add("1", Utils.FormatTime(shownRemainTime >= 0 ? shownRemainTime : 0, true, false));
						StartedOrGoingTimeLabel.text = ScriptLocalization.GetWithPara("event_finishes_num", paraDic, true);
					}
				}
				// The state can change between ticks, so the panel is switched here. Returning
				// skips the wave labels.
				if (ActivityManager.Intance.knightData.isActivity && isInvadeFinished()) {
                    ShowEventUnstartPanel();
                    return;
                }
				if (ActivityManager.Intance.knightData.isActivityAbleToStart && !ActivityManager.Intance.knightData.isActivity) {
                    ShowEventStartPanel();
                    return;
                }

                // This point is reached only while isActivity is true and the invasion is
                // unfinished. Every other case passing the outer check returned above.
                int currentWaves = ActivityManager.Intance.knightData.GetFallenKnightCurrentWaves();
                FallenKnightWaves.text = string.Format(Utils.XLAT("event_fallen_knight_wave_number"), currentWaves);
                NextFallenKnightAppearTime.text = string.Format(Utils.XLAT("event_fallen_knight_next_wave_timer"), ActivityManager.Intance.knightData.GetNextWaveAppearTime());
                FallenKnightRemainedWaves.text = "x" + ActivityManager.Intance.knightData.GetFallenKnightRemainedWaves();

                KnightLocationX.text = ActivityManager.Intance.knightData.curCoordinate.X.ToString();
                KnightLocationY.text = ActivityManager.Intance.knightData.curCoordinate.Y.ToString();

                FallenKnightName.text = ActivityManager.Intance.knightData.GetCurrentFallenKnightName(currentWaves);
                FallenKnightTroopConut.text = "x" + ActivityManager.Intance.knightData.marchCount;
            } else {
				// After the event is over, the label is only rewritten while more than 12 hours
				// remain. After that it keeps its last text.
				if (ActivityManager.Intance.knightData.isActivityOver) {
					if (remainTime > twelveHours) {
						paraDic.Add("1", Utils.FormatTime(shownRemainTime, true, false));
						UnstartOrOverTimeLabel.text = ScriptLocalization.GetWithPara("event_finishes_num", paraDic, true);
					}
				} else {
					// Before the start this counts down to startTime. Once startTime has passed,
					// it falls back to the time left until endTime.
					remainTime = ActivityManager.Intance.knightData.startTime - NetServerTime.inst.ServerTimestamp;
					if (remainTime < 0) {
						remainTime = ActivityManager.Intance.knightData.endTime - NetServerTime.inst.ServerTimestamp;
					}
					paraDic.Add("1", Utils.FormatTime(remainTime, true, false));
					if (ActivityManager.Intance.knightData.isActivity || ActivityManager.Intance.knightData.isActivityAbleToStart) {
						if (remainTime > twelveHours) {
							// Dictionary.Add throws on an existing key, so "1" is removed before
							// the shortened time replaces it.
							paraDic.Remove("1");
							paraDic.Add("1", Utils.FormatTime(shownRemainTime, true, false));
							UnstartOrOverTimeLabel.text = ScriptLocalization.GetWithPara("event_finishes_num", paraDic, true);
						} else {
							// Within the last 12 hours the full remaining time is shown with the
							// rewards text.
							UnstartOrOverTimeLabel.text = ScriptLocalization.GetWithPara("event_rewards_timer", paraDic, true);
						}
					} else {
						// A negative remaining time here means both startTime and endTime have
						// passed.
						if (remainTime < 0 || (ActivityManager.Intance.knightData.isActivity && isInvadeFinished ()) || ActivityManager.Intance.knightData.isActivityForbidden) {
							paraDic.Remove("1");
							paraDic.Add("1", Utils.FormatTime(shownRemainTime >= 0 ? shownRemainTime : 0, true, false));
							UnstartOrOverTimeLabel.text = ScriptLocalization.GetWithPara("event_finishes_num", paraDic, true);
						} else {
							UnstartOrOverTimeLabel.text = ScriptLocalization.GetWithPara("event_starts_num", paraDic, true);
						}
					}
					// A forbidden event also forces the unstarted/over panel on each tick.
					if (ActivityManager.Intance.knightData.isActivityForbidden) {
						ShowEventUnstartPanel();
					}
				}
            }
        }
    }

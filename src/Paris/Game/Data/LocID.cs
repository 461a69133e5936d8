namespace Paris.Game.Data
{
	public enum LocID
	{
		// achievement names
		achCyrusSuperStar,
		achNoBubbleWrap,
		achMyPreciousss,
		achInfiniteLoop,
		achInOneGulp,
		achFromTheGrave,
		achCharmed,
		achTelekinesis,
		achFilthyRich,
		achGoodSamaritan,
		achKingdomSavior,
		achPrivateDetective,
		achFragile,
		achWorldOfRuin,
		achHardcore,
		achSlimeMasher,
		achCheatDeath,
		achSilverBullet,
		achPerseus,
		achJellyBeans,

		achDescCyrusSuperStar,
		achDescNoBubbleWrap,
		achDescMyPreciousss,
		achDescInfiniteLoop,
		achDescInOneGulp,
		achDescFromTheGrave,
		achDescCharmed,
		achDescTelekinesis,
		achDescFilthyRich,
		achDescGoodSamaritan,
		achDescKingdomSavior,
		achDescPrivateDetective,
		achDescFragile,
		achDescWorldOfRuin,
		achDescHardcore,
		achDescSlimeMasher,
		achDescCheatDeath,
		achDescSilverBullet,
		achDescPerseus,
		achDescJellyBeans,

		// menu
		mnuConfirm,
		mnuBack,
		mnuPressStart,
		mnuPressEnter,

		// animations
		aniAttractRoot,

		// dialog error
		errPlayWithoutSave,
		errOverwriteSave,
		errExitLevel,
		errExitWorld,
		errExitWorldMap,

		// credits
		aniCreditsPC,
		aniCredits,

		//dialogs  with character travelling to the west side
		//dialogue 1a: 
		diaPay, 
		//dialogue 1b:
		diaDonate, 
		//dialogue 2: 
		diaNotEnoughMoney, 
		//dialogue 3:
		diaDogNotEnoughMoney,

		//dialogs with character building the rampart
		//dialogue 1A
		diaMasonBuildRampart,
		//dialogue 2B 
		diaMasonRampartAlreadyBuilt,
		//dialogue 3 
		diaMasonRampartBuilt,

		//dialogs with mayor at the beginning of each world (main quest)
		//dialogue 2A
		diaMayorIntro, 
		//dialogue 2B
		diaMayorSavedChild, 
		//dialogue 2C
		diaMayorChildOneLeft,
		//dialogue 3A (choice 1)
		diaMayorSavedAllChildren, 
		//dialogue 3B (choice 2)
		diaMayorSavedAllChatty,
		//dialogue 3C (Choice 3)
		diaMayorRepairedAll, 

		diaGotFireAmulet,

		//dialogues that appear when you select the sub task "gift" to tell you what you need to do.
		diaRewardFirstLine,
		diaDogRewardFirstLine, 

		//If character gives reward
		diaRewardKey, 
		diaRewardExtraLife, 
		diaRewardRampart, 

		//Child color bubbles
		diaChildColorWater,
		diaChildColorEarth,
		diaChildColorFire,
		diaChildColorLightning,

		//dialogs with characters helping them (when walking near them)
		diaHelpBarman, 
		diaHelpDog, 
		diaHelpHomeless, 
		diaHelpKid, 
		diaHelpMason, 
		diaHelpPeasant, 
		diaHelpPeasantsDaughter, 
		diaHelpShopKeeper, 
		diaHelpVillager, 
		diaHelpVillagerWoman, 
		diaHelpWatermillBoss,

		//dialogs with characters to give the gift (when walking near them)
		diaThankBarman,
		diaThankDog,
		diaThankHomeless,
		diaThankKid,
		diaThankMason,
		diaThankPeasant, 
		diaThankPeasantsDaughter,
		diaThankShopKeeper,
		diaThankVillager,
		diaThankVillagerWoman, 
		diaThankWatermillBoss, 

		//dialogs with characters when player has finished their quest and has talk to them.
		diaChatBarman, 
		diaChatDog, 
		diaChatGatekeeper1, 
		diaChatGatekeeper2, 
		diaChatGatekeeper3, 
		diaChatHomeless, 
		diaChatKid, 
		diaChatMayor, 
		diaChatPeasant, 
		diaChatPeasantsDaughter, 
		diaChatShopKeeper, 
		diaChatVillager, 
		diaChatVillagerWoman, 
		diaChatWatermillBoss, 
		diaChatWelcomer1, 
		diaChatWelcomer2, 
		diaChatChildBlue, 
		diaChatChildGreen, 
		diaChatChildRed, 
		diaChatChildYellow, 
		diaChatCow,

		// Game design and graphics
		creGameDesignGraphics, 
		creJonathanSelrezo,
		// Programming
		creProgramming, 
		creQuabeLia, 
		// Character animation
		creCharacterAnimation, 
		creElviRel, 
		// Animation sounds
		creAnimationSounds, 
		creDrateTo, 
		// Music
		creMusic, 
		creMivoRia, 
		// Box art
		creBoxArt, 
		creTorbeVan, 
		// Promotional arts
		crePromoArt, 
		creZalroTec, 
		// Physics engine
		crePhysicsEngine, 
		creFarseer, 
		// High Score Component
		creHighScoreComponent, 
		creDrataLio, 
		// Alpha and Beta Testers
		creTesters,
		creSelmeMex,
		creElreVel,
		creGuillaumeSelrezo,
		creMichaelSelrezo, 
		// Special thanks
		creSpecialThanks, 
		creWelleLia, 
		crePriraTec, 
		creSylaRex, 
		// "Thank you"
		creThankYou, 
		// "The End"
		creTheEnd,


		// inventory menu
		mnuInvResumeSelect,
		mnuInvResumeIdle,
		mnuInvUseAmuletSelect,
		mnuInvUseAmuletIdle,
		mnuInvBackToMapSelect,
		mnuInvBackToMapIdle,
		mnuInvSaveQuitSelect,
		mnuInvSaveQuitIdle,
		mnuInvQuitSelect,
		mnuInvQuitIdle,
		mnuInvUseAmuletDisabled,
		mnuInvBackToMapDisabled,

		// hud level completion
		hudCompletionLevel,
		hudCompletionWorld,
		hudCompletionTotalScore,
		hudCompletionBonusGold,

		// level hud level
		hudLives,
		hudMagic,
		hudHiScore,
		hudScore,
		hudLevel,
		hudBonus,
		hudGates,
		hudGuardian,
		hudBoss,
		hudTarotLine1,
		hudTarotLine2,
		hudGPCount,

		// level intro
		hudLevelTarot,
		hudLevelClover,
		hudLevelSlimeForest,
		hudLevelRottenMines,
		hudLevelCursedCastle,
		hudLevelNetherworld,

		// world map
		mnuWorldMapScore,
		mnuWorldMapTotal,

		// congratulations
		mnuCongratsText,
		mnuCongratsReward1,
		mnuCongratsReward2,

		// ending
		endingNormal1,
		endingNormal2,
		endingCrown,

		// bonus stuff
		mnuBonusComplete,
		mnuBonusImmortal,
		mnuBonusFrugal,
		mnuBonusPerfect,
		mnuBonusHoarder,

		// highscore
		mnuLoading,
		mnuLeaderboardMyScore,
		mnuLeaderboardOverall,
		mnuLeaderboardFriends,
		mnuLeaderboardFilter,
		mnuLeaderboardRank,
		mnuLeaderboardGamertag,
		mnuLeaderboardScore,
		mnuLeaderboardRefreshing,

		mnuShopBigPotion,
		mnuShopLongWand,
		mnuShopStrongBall,
		mnuShopSlowBall,
		mnuShopMagnet,
		mnuShopMultiBall,
		mnuShopExtraLife,
		mnuShopJewelCrown,

		mnuShopDescBigPotion,
		mnuShopDescLongWand,
		mnuShopDescStrongBall,
		mnuShopDescSlowBall,
		mnuShopDescMagnet,
		mnuShopDescMultiBall,
		mnuShopDescExtraLife,
		mnuShopDescJewelCrown,

		// Charm Related - GAMEPLAY

		mnuShopSoldOutTexture,
		mnuCharmLongWand,

		// Shop related responces
		mnuShopConfirmPurchase,
		mnuYes,
		mnuNo,
		mnuShopThanks,
		mnuThanksForTrying,
		mnuShopNotEnoughMoney,

		mnuLeaderboardWorld1,
		mnuLeaderboardWorld2,
		mnuLeaderboardWorld3,
		mnuLeaderboardWorld4,
		mnuLeaderboardWorld5,
		mnuLeaderboardTotal,
		mnuTxtFXStart,
		mnuTxtFXFailure,
		mnuTxtFXSuccess,
		mnuTxtFXLevel,

		// Main Menu
		mnuMainButtonExit,
		mnuMainButtonNewQuest,
		mnuMainButtonRankings,
		mnuMainButtonResume,
		mnuMainButtonHelpOptions,
		mnuDifficultyEasy,
		mnuDifficultyNormal,
		mnuDifficultyHard,
		mnuMainButtonUnlockGame,

		// help options
		mnuOptionsButtonHowToPlay,
		mnuOptionsButtonControls,
		mnuOptionsButtonSettings,
		mnuOptionsButtonCredits,

		mnuOptionsTitle,
		mnuCongratulationsTitle,
		mnuSettingsTitle,

		// settings
		mnuSettingsPaddleSpeed,
		mnuSettingsUsername,
		mnuSettingsMusic,
		mnuSettingsSoundFX,
		mnuSettingsFullScreen,
		mnuSettingsVibration,
		mnuSettingsLanguage,

		// control
		mnuControlsTitle,





		mnuInvLevel,
	

		// textures
		hudSpeechBubble,
		hudSpeechBubblePC,

		mnuWorldMapBG,

		mnuEndingNormal1,
		mnuEndingNormal2,
		mnuEndingCrown1,
		mnuEndingCrown2,

		mnuGameOverPath,

		mnuHowToPlayPath,
		mnuHowToPlayPCPath,

		mnuRankingsBG,

		mnuDifficultyTitle,

		mnuInventoryBox,

		fxHelpMessage,

		mnuControlsController,

		// enemy bars
		hudEnemy,

		// Achievement Unlocked!!
		mnuAchievementUnlocked,

		//Charm textures
		mnuCharmStrongBall,
		mnuCharmSlowBall,
		mnuCharmMagnet,
		mnuCharmMultiBall
	}
}

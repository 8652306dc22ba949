/// <summary>
/// Keys for the FAQ questions, each given an explicit number. The values run from 0 to 97 with no
/// gaps across 98 members, so a key's number stays fixed no matter how the members are grouped. The
/// comments group the keys by topic, but the order of the groups plays no part in the numbering.
/// </summary>
public enum FAQKeyQuestion {
	//Base Info
	FaqERAMeaningQuestion = 0,
	/// <summary>
	/// This first block starts at 0, and each later block resumes one past the previous block's
	/// last value.
	/// </summary>
	FaqSurvivalCapsuleInfoQuestion = 1,
	FaqLPMandPPMQuestion = 2,
	FaqTargetPointInBaseQuestion = 3,
	FaqScienceBenchInfoQuestion= 4,
	FaqHealthCareQuestion = 5,
	//Suit
	FaqStrangeViewQuestion = 6,
	FaqTakeOffHelmetQuestion = 7,
	FaqHelmetRepairQuestion = 8,
	FaqWithoutHelmetQuestion = 9,
	FaqOutsideSafetyQuestion = 10,
	FaqBlackScreenQuestion = 11,
	//Base Info
	FaqBaseLayoutQuestion = 12,
	FaqTutorialRepeatingQuestion = 13,
	FaqWastebasketQuestion = 14,
	FaqNPCReactionQuestion = 15,
	FaqBugQuestion = 16,
	FaqWaterSpotRadarQuestion = 17,
	//Resources
	FaqRefillOxygenQuestion = 18,
	FaqRefillWaterQuestion = 19,
	FaqResourceBottleChangeQuestion = 20,
	FaqFoodQuestion = 21,
	FaqCo2BottleQuestion = 22,
	FaqWellProductionResourcesQuestion = 23,
	//Botanic
	FaqPlantingPlantsQuestion = 24,
	FaqPlantsRescueQuestion = 25,
	FaqWitheredPlantsQuestion = 26,
	FaqWitheredPlantsWhatNextQuestion = 27,
	FaqGMOQuestion = 28,
	FaqPlantsInfoGrownQuestion = 29,
	//Water and production
	FaqWellWaterProductionQuestion = 30,
	//Electrician
	FaqChargedSuitQuestion = 31,
	FaqSolarLessEnergyQuestion = 32,
	FaqBatteryCapacityQuestion = 33,
	FaqTransformatorSocketQuestion = 34,
	FaqSolarDeathQuestion = 35,
	FaqKilopowerRadiationQuestion = 36,
	FaqRadiationWarningQuestion = 37,
	FaqNoAnswerQuestion = 38,

	//ExplorationInfo
	FaqLongTripTipsQuestion = 39,
	FaqLongTripEquipmentQuestion = 40,
	FaqBlueprintQuestion = 41,
	FaqTabletFoundQuestion = 42,
	FaqDestroyedBasesQuestion = 43,
	FaqIrisQuestion = 44,
	
	//Building
	FaqPrinterHowToUseQuestion = 45,
	FaqBuildingMaterialsQuestion = 46,
	FaqPrintingMaterialsQuestion = 47,
	FaqOxygenBuildingCheckQuestion = 48,
	FaqOxygenHowManyBuildingQuestion = 49,
	FaqOxygenSupplyQuestion = 50,
	FaqOxygenInBuildingQuestion = 51,
	FaqFridgeWhereFindQuestion = 52,
	FaqBuildingPositionTipQuestion = 53,
	FaqBuildingRepairQuestion = 54,
	//Well
	FaqWellResourcesWaterQuestion = 55,
	FaqDamagedWellQuestion = 56,
	//Co2
	FaqCo2ScrubberExplosionQuestion = 57,
	FaqCo2ScrubberNotWorkingQuestion = 58,
	//Other
	FaqSurvivalCapsuleQuestion = 59,

	//Vehicles
	FaqVehicleRepairQuestion = 60,
	FaqChargedVehicleQuestion = 61,
	FaqCircuitChangeQuestion = 62,
	FaqHeavyRoverOwnershipQuestion = 63,
	FaqATVNewQuestion = 64,
	FaqVehicleATVTipQuestion = 65,
	FaqATVJumpInfoQuestion = 66,
	FaqVehicleStuckQuestion = 67,
	FaqJetpackFlyingCorrectQuestion = 68,
	
	//Techtree and progress
	FaqChemistryTechInfoQuestion = 69,
	FaqLevelUpQuestion = 70,
	FaqMoreInfoQuestion = 71,
	FaqTechtreeBotanicExpQuestion = 72,
	FaqTechtreeElectricityExpQuestion = 73,
	FaqTechtreeMaterialsExpQuestion = 74,
	FaqTechtreeMechanicsExpQuestion = 75,
	FaqTechtreeHowUnlockQuestion = 76,
	FaqGatewayInTechtreeQuestion = 77,

	//Weather
	FaqSandstormQuestion = 78,
	FaqSunStormQuestion = 79,
	FaqTornadoQuestion = 80,
	FaqMeteoriteQuestion = 81,

	/// <summary>
	/// A blank line sets this member apart, but it still follows the weather keys in sequence, at
	/// 82.
	/// </summary>
	FaqWeatherEventQuestion = 82,
	
	//Workbench
	FaqSolderingWhatToDoQuestion =83,
	FaqRockIdentificationQuestion = 84,
	FaqSpectralDetectorQuestion = 85,
	FaqGrinderEfficiencyQuestion = 86,
	
	/// <summary>
	/// These three members follow the Workbench keys without a header of their own and continue at
	/// 87.
	/// </summary>
	FaqToolLostQuestion = 87,
	FaqToolUpgradeQuestion = 88,
	FaqRoadmapThroughGameQuestion = 89,
	
	/// <summary>
	/// The eight trailing members have no group header and are numbered 90 to 97.
	/// </summary>
	FaqCrusherQuestion = 90,
	FaqDestroyVehiclesQuestion = 91,
	FaqWhatIfNitrogenIsEmptyQuestion = 92,
	FaqHowToGetNitrogenQuestion = 93,
	FaqPotatoesOnFieldQuestion = 94,
	FaqAntennaHowItWorkQuestion = 95,
	FaqInstinctToSearchQuestion = 96,
	/// <summary>
	/// This is the highest value. Because the numbering has no gaps from 0, the next free number is
	/// 98.
	/// </summary>
	FaqJetpackFuelRefillQuestion = 97
	
	
	
}

/// <summary>
/// Twelve FAQ sections with implicit values from 0 to 11. FaqElectricianSectionNew, at 11, is a
/// separate member from FaqElectricianSection, at 3.
/// </summary>
public enum FAQKeySection
{
    FaqBaseInfoSection,
    FaqResourcessSection,
    FaqBotanicSection,
    FaqElectricianSection,
    FaqExplorationInfoSection,
    FaqBuildingInfoSection,
    FaqVehiclesSection,
    FaqTechtreeInfoSection,
    FaqWeatherSection,
    FaqWorkbenchSection,
    FaqProgressSection,
    FaqElectricianSectionNew


}

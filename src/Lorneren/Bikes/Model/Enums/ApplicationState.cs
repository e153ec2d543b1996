namespace Lorneren.Bikes.Model.Enums
{
    /// <summary>
    /// An unset ApplicationState reads as None, the first member; inserting members shifts the int
    /// value of every later one.
    /// </summary>
    public enum ApplicationState
    {
        None,
        AR,
        Configure,
        ConfigureColor,
        ConfigureDetails,
        ConfigurePacksDetail,
        ConfigurePacksList,
        ConfigureCategoryList,
        CountrySelect,
        Explore,
        ShopList,
        Categories,
        RangeMenu,
        SettingsMenu,
        RangeSelect,
        BikeVideos,
        AccessoriesCatalogue,
        Models,
        OnBoarding,
        Review,
        ConfigExterior,
        ConfigInterior,
        ConfigAccessories,
        ConfigPacks,
        ConfigSummary,
        MyBike,
        Configurator,
        ConfiguratorDesktop
    };
}

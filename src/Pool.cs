/*
 * Plain data types that carry requests to and replies from a pool controller API, with no
 * behaviour beyond holding values. The snake_case classes mirror the API's field names: four
 * request types each carry pool_api_code, configuration and status replies nest per-device lists,
 * and action replies report an execution_status. The PascalCase DataItem classes hold the same
 * device facts under display-style names. The classes with lists create them in their
 * constructors, so a newly built instance starts with empty lists rather than null ones.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Script.Serialization;

namespace APITester
{
    // Heater Details
    public class HeaterDataItem
    {
        /// <summary>
        /// Each property pairs with one in APIPoolHeaterStatus (heater_number, mode,
        /// set_temperature, spa_set_temperature), so an item can be filled field by field from a
        /// status reply.
        /// </summary>
        public long HeaterNumber { get; set; }
        public long Mode { get; set; }
        public long SetTemperature { get; set; }
        public long SpaSetTemperature { get; set; }
    }

    // Solar Details
    public class SolarDataItem
    {
        /// <summary>
        /// Matches APIPoolSolarStatus field for field; the solar configuration type holds only the
        /// number, so mode and set temperature come from status.
        /// </summary>
        public long SolarNumber { get; set; }
        public long Mode { get; set; }
        public long SetTemperature { get; set; }
    }

    // Channel Details
    public class ChannelDataItem
    {
        /// <summary>
        /// Combines configuration fields (Function, Name) with the status field Mode, so filling
        /// one item needs both the APIPoolChannelConfig and the APIPoolChannelStatus with the same
        /// channel number.
        /// </summary>
        public long ChannelNumber { get; set; }
        public long Function { get; set; }
        public string Name { get; set; }
        public long Mode { get; set; }
    }

    // Valve Details
    public class ValveDataItem
    {
        /// <summary>
        /// Like ChannelDataItem, this joins APIPoolValveConfig's function and name with
        /// APIPoolValveStatus's mode for one valve number.
        /// </summary>
        public long ValveNumber { get; set; }
        public long Function { get; set; }
        public string Name { get; set; }
        public long Mode { get; set; }
    }

    // Lighting Zone Details
    public class LightingZoneDataItem
    {
        public long LightingZoneNumber { get; set; }
        public string Name { get; set; }
        public bool ColorEnabled { get; set; }
        public long Mode { get; set; }
        public long Color { get; set; }
        /// <summary>
        /// AvailableColors is a single string, while the configuration reply gives a list of
        /// APILightingZoneColor, so whoever fills this item decides how that list is flattened into
        /// text.
        /// </summary>
        public string AvailableColors { get; set; }
    }

    // Favourite Details
    public class FavouriteDataItem
    {
        public long FavouriteNumber { get; set; }
        public string Name { get; set; }
    }

    // Action Details
    public class ActionDataItem
    {
        public long ActionNumber { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Device and Value line up with device_number and value in APIConnectPoolAction, so an
        /// item can supply those two fields of an action request.
        /// </summary>
        public long Device { get; set; }
        public string Value { get; set; }
    }


    // ##### BASIC TYPES

    public class APIConnectPoolConfig
    {
        /// <summary>
        /// Every request type carries pool_api_code, the value that picks which pool the call
        /// applies to.
        /// </summary>
        public string pool_api_code { get; set; }
    }

    public class APIConnectPoolStatus
    {
        public string pool_api_code { get; set; }
        /// <summary>
        /// APITemperatureScale gives the two values the names pair with this field: Celcius is 0
        /// and Fahrenheight is 1.
        /// </summary>
        public long temperature_scale { get; set; }
    }

    public class APIConnectPoolAction
    {
        public string pool_api_code { get; set; }
        public long action_code { get; set; }
        public long device_number { get; set; }
        public string value { get; set; }
        public long temperature_scale { get; set; }
        /// <summary>
        /// The action_number in the APIPoolAction reply is the value that
        /// APIConnectPoolActionStatus sends back later to ask for that action's execution_status.
        /// </summary>
        public bool wait_for_execution { get; set; }
    }

    public class APIConnectPoolActionStatus
    {
        public string pool_api_code { get; set; }
        public long action_number { get; set; }
    }

    //##### ERROR TYPES

    public class APIErrorResponse
    {
        /// <summary>
        /// Reply body for a failed call, giving a numeric code together with readable text.
        /// </summary>
        public long failure_code { get; set; }
        public string failure_description { get; set; }
    }


    // ##### CONFIGURATION TYPES

    public class APIPoolConfig
    {
        /// <summary>
        /// Lists start empty so a caller can add to or loop over them without null checks.
        /// </summary>
        public APIPoolConfig()
        {
            heaters = new List<APIPoolHeaterConfig>();
            solar_systems = new List<APIPoolSolarConfig>();
            channels = new List<APIPoolChannelConfig>();
            valves = new List<APIPoolValveConfig>();
            lighting_zones = new List<APIPoolLightingZoneConfig>();
            favourites = new List<APIFavourite>();
        }

        /// <summary>
        /// Each has_ flag is a stored bool of its own; nothing in this class derives it from
        /// whether the matching list holds items.
        /// </summary>
        public bool pool_spa_selection_enabled { get; set; }
        public bool heat_cool_selection_enabled { get; set; }
        public bool has_heaters { get; set; }
        public bool has_solar_systems { get; set; }
        public bool has_channels { get; set; }
        public bool has_valves { get; set; }
        public bool has_lighting_zones { get; set; }
        public bool has_favourites { get; set; }
        public List<APIPoolHeaterConfig> heaters { get; set; }
        public List<APIPoolSolarConfig> solar_systems { get; set; }
        public List<APIPoolChannelConfig> channels { get; set; }
        public List<APIPoolValveConfig> valves { get; set; }
        public List<APIPoolLightingZoneConfig> lighting_zones { get; set; }
        public List<APIFavourite> favourites { get; set; }
    }

    public class APIPoolHeaterConfig
    {
        public long heater_number { get; set; }
    }

    public class APIPoolSolarConfig
    {
        public long solar_number { get; set; }
    }

    public class APIPoolChannelConfig
    {
        public long channel_number { get; set; }
        public long function { get; set; }
        public string name { get; set; }
    }

    public class APIPoolValveConfig
    {
        public long valve_number { get; set; }
        public long function { get; set; }
        public string name { get; set; }
    }

    public class APIPoolLightingZoneConfig
    {
        /// <summary>
        /// Starts colors_available empty, so a zone without colours loops zero times instead of
        /// hitting null.
        /// </summary>
        public APIPoolLightingZoneConfig()
        {
            colors_available = new List<APILightingZoneColor>();
        }

        public long lighting_zone_number { get; set; }
        public string name { get; set; }
        public bool color_enabled { get; set; }
        public List<APILightingZoneColor> colors_available { get; set; }
    }

    public class APILightingZoneColor
    {
        /// <summary>
        /// Each colour pairs a number with a display name.
        /// </summary>
        public long color_number { get; set; }
        public string color_name { get; set; }

    }

    public class APIFavourite
    {
        public long favourite_number { get; set; }
        public string name { get; set; }
    }

    // ##### STATUS RETRIEVAL TYPES

    public class APIPoolStatus
    {
        /// <summary>
        /// Unlike APIPoolConfig there is no favourites list here; the only favourite data is the
        /// single number in active_favourite.
        /// </summary>
        public APIPoolStatus()
        {
            heaters = new List<APIPoolHeaterStatus>();
            solar_systems = new List<APIPoolSolarStatus>();
            channels = new List<APIPoolChannelStatus>();
            valves = new List<APIPoolValveStatus>();
            lighting_zones = new List<APIPoolLightingZoneStatus>();
        }

        public long pool_spa_selection { get; set; }
        public long heat_cool_selection { get; set; }
        public long temperature { get; set; }
        public long active_favourite { get; set; }
        public List<APIPoolHeaterStatus> heaters { get; set; }
        public List<APIPoolSolarStatus> solar_systems { get; set; }
        public List<APIPoolChannelStatus> channels { get; set; }
        public List<APIPoolValveStatus> valves { get; set; }
        public List<APIPoolLightingZoneStatus> lighting_zones { get; set; }
    }

    public class APIPoolHeaterStatus
    {
        public long heater_number { get; set; }
        public long mode { get; set; }
        public long set_temperature { get; set; }
        public long spa_set_temperature { get; set; }
    }

    public class APIPoolSolarStatus
    {
        public long solar_number { get; set; }
        public long mode { get; set; }
        public long set_temperature { get; set; }
    }

    public class APIPoolChannelStatus
    {
        public long channel_number { get; set; }
        public long mode { get; set; }
    }

    public class APIPoolValveStatus
    {
        public long valve_number { get; set; }
        public long mode { get; set; }
    }

    public class APIPoolLightingZoneStatus
    {
        public long lighting_zone_number { get; set; }
        public long mode { get; set; }
        public long color { get; set; }
    }

    // ##### ACTION RETRIEVAL TYPES
    public class APIPoolAction
    {
        /// <summary>
        /// execution_status takes its values from APIExecutionStatuses.
        /// </summary>
        public long action_number { get; set; }
        public long execution_status { get; set; }
    }

    public class APIPoolActionStatus
    {
        public long execution_status { get; set; }
    }

    //##### ENUMERATIONS
    public static class APITemperatureScale
    {
        /// <summary>
        /// These are mutable static fields, not const, so unlike APIExecutionStatuses they cannot
        /// be used as switch case labels and any code may reassign them.
        /// </summary>
        public static long Celcius = 0;
        public static long Fahrenheight = 1;
    }

    public static class APIExecutionStatuses
    {
        /// <summary>
        /// 0 and 3 mean the action is still pending, since a timed-out action goes on waiting.
        /// Values 1, 2 and 4 are final, so polling can stop once any of them is seen.
        /// </summary>
        public const long WaitingForExection = 0;
        /// <summary>
        /// Being const, these values are compiled into calling code and can serve as switch case
        /// labels when checking execution_status.
        /// </summary>
        public const long ExecutedSucessfully = 1;
        public const long ExecutionFailed = 2;
        public const long ExecutionTimeOut = 3;
        public const long InvalidInstruction = 4;
    }
}

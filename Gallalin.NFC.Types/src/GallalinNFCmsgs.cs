/*
 * Declares two serializable enums. NFC_DBState is the run state of a database connection.
 * GallalinNFCmsgs is a flat set of integer message codes: error at -1, success at 0, and the other
 * codes from 1 to 62 grouped by area.
 */
using System;

namespace Gallalin.NFC.Types
{
    [Serializable()]
    public enum NFC_DBState
    {
        /// <summary>
        /// NFCS_SensorDB tests only for state_ok, so every other value, state_unknown and
        /// state_disabled included, counts as not running.
        /// </summary>
        state_ok = 0,
        state_off_admin = 1,
        state_off_failed = 2,
        state_unknown= 3,
        state_disabled = 4
    }

    [Serializable()]
    public enum GallalinNFCmsgs
    {
        /// <summary>
        /// Every member has an explicit number, and the values run from -1 to 62 with no gaps or
        /// repeats. An enum serializes as its integer, so changing a number changes how an already
        /// serialized value is read back.
        /// </summary>
        msg_err = -1,
        msg_ok = 0,
        msg_unknown = 1,
        msg_get_config = 2,
        msg_update_snmp_info = 3,
        msg_subscribe_for_nf = 4,
        msg_unsubscribe_for_nf = 5,
        msg_nf_packet = 6,
        msg_nf_packet_post = 7,
        msg_service_message = 8,
        msg_get_all_service_objects = 9,
        msg_get_nfr_info = 10,
        msg_start_listener = 11,
        msg_stop_listener = 12,
        msg_add_listener = 13,
        msg_delete_listener = 14,
        msg_get_dbc_info = 15,
        msg_start_db = 16,
        msg_stop_db = 17,
        msg_update_db = 18,
        msg_get_dvcs = 19,
        msg_get_service_log = 20,
        msg_get_device = 21,
        msg_get_interface = 22,
        msg_get_interface_checkpoint = 23,
        //listenernie
        msg_channel_add = 24,
        msg_channel_remove = 25,
        msg_channel_update = 26,
        msg_channel_start = 27,
        msg_channel_stop = 28,
        msg_channel_get_info = 29,
        msg_channel_get_ras_list = 30,
        msg_channel_test = 31,
        // wykrywacze nadużyć
        msg_sensor_start = 32, 
        msg_sensor_stop = 33, 
        msg_sensor_get_info = 34, 
        msg_sensor_enable_channel = 35, 
        msg_sensor_disable_channel = 36, 
        //agregatory
        msg_aggregator_info = 37, 
        msg_aggregator_start = 38,
        msg_aggregator_stop = 39,
        //licencje
        msg_get_trial_lic = 40,
        msg_activate_lic = 41,
        //definicje aplikacji
        msg_app_dfn_get_all = 42,
        msg_app_dfn_add = 43,
        msg_app_dfn_del = 44,

        msg_access_denied = 45,

        msg_user_get_info = 46,
        msg_user_add = 47,
        msg_user_delete = 48,
        msg_user_update = 49,


        msg_net_obj_get_all = 50,
        msg_net_obj_add = 51,
        msg_net_obj_del = 52,

        /// <summary>
        /// These port-info codes (53 to 55) go with the application-definition codes 42 to 44 but
        /// are numbered after them, so codes for one area need not be contiguous.
        /// </summary>
        msg_app_dfn_get_port_info = 53,
        msg_app_dfn_include_port_info = 54,
        msg_app_dfn_remove_port_info = 55,

        msg_channel_get_device_community = 56,
        msg_channel_set_device_community = 57,


        msg_shortmode_info = 58, 
        msg_shortmode_start = 59,
        msg_shortmode_stop = 60

        ,
        msg_get_db_cleanup = 61,
        msg_set_db_cleanup = 62
    }
}

/*
 * Lists the message codes the service and its clients use, from plain status results to requests
 * about listeners, the database, channels, sensors, licences, users and cleanup settings.
 */
namespace Gallalin.PRT.NFC.Types
{
    public enum dc_GallalinNFCmsgs
    {
        /// <summary>
        /// Only the first three members have explicit values; each later one is one more than the
        /// member before, so msg_get_config is 2, msg_subscribe_for_nf is 4 and msg_set_db_cleanup
        /// is 63. Inserting or reordering members shifts every later value, which matters wherever
        /// these codes are stored or compared as numbers.
        /// </summary>
        msg_err = -1,
        msg_ok = 0,
        msg_unknown = 1,
        msg_get_config,
        msg_update_snmp_info,
        msg_subscribe_for_nf,
        msg_unsubscribe_for_nf,
        msg_nf_packet,
        msg_nf_packet_post,
        msg_service_message,
        msg_get_all_service_objects,
        msg_get_nfr_info,
        msg_start_listener,
        msg_stop_listener,
        msg_add_listener,
        msg_delete_listener,
        msg_get_dbc_info,
        msg_start_db,
        msg_stop_db,
        msg_update_db,
        msg_get_dvcs,
        msg_get_service_log,
        msg_get_device,
        msg_get_interface,
        msg_get_interface_tables,
        msg_get_interface_checkpoint,
        msg_channel_add,
        msg_channel_remove,
        msg_channel_update,
        msg_channel_start,
        msg_channel_stop,
        msg_channel_get_info,
        msg_channel_get_ras_list,
        msg_channel_test,
        msg_sensor_start,
        msg_sensor_stop,
        msg_sensor_get_info,
        msg_sensor_enable_channel,
        msg_sensor_disable_channel,
		msg_aggregator_info,
		msg_aggregator_start,
		msg_aggregator_stop,
		msg_get_trial_lic,
		msg_activate_lic,
        msg_app_dfn_get_all,
		msg_app_dfn_add,
		msg_app_dfn_del,
		msg_access_denied,
		msg_user_get_info,
		msg_user_add,
		msg_user_delete,
		msg_user_update,
        msg_net_obj_get_all,
        msg_net_obj_add,
        msg_net_obj_del,
		msg_app_dfn_get_port_info,
		msg_app_dfn_include_port_info,
		msg_app_dfn_remove_port_info,
		msg_channel_get_device_community,
		msg_channel_set_device_community,
		msg_shortmode_info,
		msg_shortmode_start,
		msg_shortmode_stop,
        msg_get_db_cleanup,
        msg_set_db_cleanup
    };
    
}

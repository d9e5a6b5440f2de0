/*
 * Reads and writes the worker's XML settings file and fetches a trial license over HTTP.
 * LoadSettings picks a folder (the program's base directory or an application-data subfolder) and
 * loads two auxiliary tables. It then works through the settings root's child elements in a fixed
 * order: version check, listener port, aggregator/short-mode/cleanup flags, optional failover and
 * main SQL Server connections, netflow receivers, alert channels, sensors and users. SaveSettings
 * rebuilds that element layout from the in-memory objects, using PckString for the same attributes
 * that LoadSettings passes through UnpString. GetTrialLic posts a request and stores the reply
 * beside the executable as a .lic file.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Net;

using System.Data;

using GALVONOR.WP;
using JALNERO.Network.Netflow;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.NFC.Types;

namespace Gallalin.NFC.Service.Int
{
	public partial class DFNFCworkerC :  System.ComponentModel.Component
	{
		/// <summary>
		/// Returns true only when every step, up to registering the known types, completes; returns
		/// false on a wrong version or any exception. Changes made before a failure stay in effect.
		/// </summary>
		public bool LoadSettings()
		{
			string settingsFile;
			try
			{
				// Only the settings file name comes from m_Config.SetFileName; appdfn.xml,
				// netobj.xml and settings.xml are fixed names in the same folder. Their full paths
				// are stored back into m_Config.
				if (m_Config.UseBasePathForSettings == true)
				{
					settingsFile = AppDomain.CurrentDomain.BaseDirectory+"\\"+m_Config.SetFileName ;

					m_Config.AppDfnFileName = AppDomain.CurrentDomain.BaseDirectory + "\\appdfn.xml";
					m_Config.NetObjFileName = AppDomain.CurrentDomain.BaseDirectory + "\\netobj.xml";
					m_Config.SettingsFileName = AppDomain.CurrentDomain.BaseDirectory + "\\settings.xml";
				}
				else
				{
					settingsFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)+"\\Gallalin\\"+m_Config.SetFileName;
					m_Config.AppDfnFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Gallalin\\appdfn.xml";
					m_Config.NetObjFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Gallalin\\netobj.xml";
					m_Config.SettingsFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Gallalin\\settings.xml";
				}
				// Both tables load before the settings XML is opened and before its version is
				// checked, so a bad table file ends the method in the catch below.
				m_AppsTable.LoadFromFile(m_Config.AppDfnFileName);
				m_NetObjects.LoadFromFile(m_Config.NetObjFileName);



				// Every m_ServiceLog entry is inserted at index 0 with a timestamp, so the newest
				// entry comes first. The Windows event log is written only when running as a
				// service.
				if(m_Config.IamService ==true)eventLog1.WriteEntry(String.Format("settings file loading  {0}",settingsFile));
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("settings file loading  {0}", settingsFile));
                
                XmlDocument xmldoc = new XmlDocument();
				xmldoc.Load(settingsFile);
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("settings file loaded  {0}", settingsFile));
                
                XmlNodeList xmlNodeList;
				XmlNode root  = xmldoc.DocumentElement;

				// A missing head element or attribute makes the indexer return null and throws,
				// which the outer catch turns into a false result.
				xmlNodeList = root.SelectNodes("head");
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("loaded settings name {0} ver {1}", xmlNodeList[0].Attributes["name"].Value, xmlNodeList[0].Attributes["ver"].Value));
                // Exact string comparison, so "1.00" or "1" is rejected. Returning here happens
                // before the listener is started, so nothing else has changed yet.
                if (xmlNodeList[0].Attributes["ver"].Value != "1.0")
				{
                    m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("wrong settings version {0}", xmlNodeList[0].Attributes["ver"].Value));
                    
                    return false;
				};
                

				xmlNodeList = root.SelectNodes("wpcomm");
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("starting wp controller on port {0}", xmlNodeList[0].Attributes["port"].Value));
                
                // Convert.ToInt32 throws on non-numeric text, which aborts the load. The port is
                // applied and Listen is called before the later sections, so a failure further
                // down leaves the listener running.
                m_WPComm.LocalPort = Convert.ToInt32(xmlNodeList[0].Attributes["port"].Value);

                m_WPComm.Listen();
                // Logs the configured text next to LocalPort as read back after Listen.
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("wp controller on port {0} started: {1} ", xmlNodeList[0].Attributes["port"].Value, m_WPComm.LocalPort));
                
				
				//
				xmlNodeList = root.SelectNodes("aggregator");
				// The aggregator element and its enabled attribute are required. include_port_info
				// defaults to true when absent. Convert.ToBoolean accepts "True"/"false" in any
				// case, but not "1" or "0".
				m_Aggregator.Enabled  = Convert.ToBoolean(xmlNodeList[0].Attributes["enabled"].Value);
				m_AppsTable.m_IncludePortInfo  = Convert.ToBoolean(xmlNodeList[0].Attributes["include_port_info"] == null ? "true" : xmlNodeList[0].Attributes["include_port_info"].Value);
				m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("aggregator enabled: {0} ",m_Aggregator.Enabled) );
				//
				xmlNodeList = root.SelectNodes("shortmode");
				// shortmode is optional; when absent, m_ShortMode keeps whatever value it already
				// had.
				if(xmlNodeList!= null && xmlNodeList.Count> 0)
				{
					m_ShortMode.Enabled  = Convert.ToBoolean(xmlNodeList[0].Attributes["enabled"].Value);
					m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("short record mode enabled: {0} ",m_ShortMode.Enabled) );
				}
				//
				xmlNodeList = root.SelectNodes("db_cleanup");
				// The section is applied only when the element has at least one attribute; after
				// that, both enabled and length must be present. timerCleanup is switched on or
				// off to match enabled.
				if(xmlNodeList!= null && xmlNodeList.Count> 0  &&  xmlNodeList[0].Attributes.Count>0)
				{
					m_dbCleanup.Enabled  = Convert.ToBoolean(xmlNodeList[0].Attributes["enabled"].Value);
					m_dbCleanup.Length  = Convert.ToInt32(xmlNodeList[0].Attributes["length"].Value);
					timerCleanup.Enabled  =	m_dbCleanup.Enabled;	
					m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("db cleanup enabled: {0} ", m_dbCleanup.Enabled) );
				}

                if (m_Config.SupportFDB == true)
                {
                    xmlNodeList = root.SelectNodes("db_failover");
					// Yields an empty string when the element or its attribute is absent;
					// otherwise the stored value goes through UnpString with the dfWPlace type
					// name and this.
					string connectionString = xmlNodeList.Count == 0 || xmlNodeList[0].Attributes["connection_string"] == null ? "" : dfHelper.UnpString(xmlNodeList[0].Attributes["connection_string"].Value, typeof(dfWPlace).ToString(), this);

                    m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("failover DB connection starting", new object[] { }));
                    // SqlConnection only allows ConnectionString to change while closed, so any
                    // earlier connection is closed before it is reconfigured.
                    m_FOverDB.Close();
                    try
                    {
                        // The state is set to state_off_failed before Open, so an exception at any
                        // later step leaves it marked as failed.
                        m_FOverDBstate.ReadOnly = true;
                        m_FOverDBstate.id = "FDB";
						m_FOverDBstate.State = NFC_DBState.state_off_failed;
						m_FOverDB.ConnectionString = m_FOverDBstate.ConnectionString = connectionString;
                        m_FOverDB.Open();
                    
						// The ID=0 query gives the adapter the NFRecords schema without fetching
						// rows; SqlCommandBuilder derives the insert command from that schema.
						m_FOverDA = new SqlDataAdapter("Select * From NFRecords Where ID=0",m_FOverDB);	
						m_FOverCB = new SqlCommandBuilder(m_FOverDA);
						m_FOverDA.InsertCommand = m_FOverCB.GetInsertCommand();

						// state_ok is set only after the connection opened and the insert command
						// was built.
						m_FOverDBstate.State = NFC_DBState.state_ok;
						m_FOverDBstate.ConnectionString = connectionString;
						m_FOverDBstate.ReadOnly = true;
						m_FOverDBstate.id = "FDB";
						m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("failover DB started: {0} ", m_FOverDB.State == System.Data.ConnectionState.Open ));
                    }
                    catch(Exception ex)
                    {
                        // A failover failure is logged and loading continues with the remaining
                        // sections.
                        m_FOverDBstate.State = NFC_DBState.state_off_failed;
                        m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("failover DB connection failed: {0} ", ex.Message));
                    }
                }
                else
                {
                    // When failover is not supported, its state is marked disabled and no
                    // connection is attempted.
                    m_FOverDBstate.State = NFC_DBState.state_disabled;
                }                

                if (m_Config.SupportMDB == true)
                {
                    xmlNodeList = root.SelectNodes("db_main");
                    m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("main DB connection strating...", new object[] { }));
                    try
                    {
                        // The catch below only logs, so a failure anywhere in this block leaves
                        // the state at state_unknown.
                        m_MainDBstate.State = NFC_DBState.state_unknown;
                        // When SupportMDB is set, db_main with connection_string is required; if
                        // it is missing, the inner catch logs the failure. A new SqlConnection is
                        // created on each call and its StateChange is routed to DB_StateChange.
                        m_MainDB = new SqlConnection(dfHelper.UnpString(xmlNodeList[0].Attributes["connection_string"].Value, typeof(dfWPlace).ToString(), this));
                        m_MainDB.StateChange += DB_StateChange;
                        m_SqlDA = new SqlDataAdapter("Select * From NFRecords Where ID=0", m_MainDB);

                        m_SqlCB = new SqlCommandBuilder(m_SqlDA);
                        m_MainDBstate.ConnectionString = m_MainDB.ConnectionString;
                        m_MainDBstate.ReadOnly = false;
                        m_MainDBstate.id = "MDB";
                        // Only the exact text "1" enables writing; "true", "0" or any other value
                        // takes the else branch as administratively off.
                        if (xmlNodeList[0].Attributes["enabled"].Value == "1")
                        {
                            // The flush timer is enabled before Open, so it stays enabled even if
                            // Open throws.
                            timerFlush.Enabled = true;
                            if (m_MainDB.State != ConnectionState.Open)
                            {
                                m_MainDB.Open();
                            }
                            // The bulk copy is bound to the open main connection and always
                            // targets NFRecords.
                            m_SqlBC = new SqlBulkCopy(m_MainDB);
                            m_SqlBC.DestinationTableName = "NFRecords";

                            m_SqlDA.InsertCommand = m_SqlCB.GetInsertCommand();
                            
                            m_MainDBstate.State = NFC_DBState.state_ok;
                            m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("main DB connection started: {0}", m_MainDB.State == System.Data.ConnectionState.Open ));
                        }
                        else
                        {
                            // When administratively off, the connection is never opened and
                            // neither the bulk copy nor the insert command is set up. SaveSettings
                            // writes enabled="0" for this state.
                            timerFlush.Enabled = false;
                            m_MainDBstate.State = NFC_DBState.state_off_admin;
                            m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("main DB connection started: {0}", m_MainDB.State == System.Data.ConnectionState.Open));
                        }
                    }
                    catch (Exception ex)
                    {
                        m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("main DB connection failed: {0}", ex.Message));
                    }
                }
                else
                {
                    m_MainDBstate.State = NFC_DBState.state_disabled;
                }


				// Each nfl element needs both port and id attributes. Receivers are appended to
				// m_NFRs in document order.
				xmlNodeList = root.SelectNodes("nfls/nfl");
				foreach(XmlNode xmlNode in xmlNodeList)
				{
					m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("loading nf receiver {0}", xmlNode.Attributes["port"].Value) );
					
					DFNetflowReceiver dfNFRcvr = new DFNetflowReceiver();
					dfNFRcvr.port = Convert.ToInt32(xmlNode.Attributes["port"].Value);
					dfNFRcvr.id = xmlNode.Attributes["id"].Value;
                    // The handlers are attached before StartClient, so events raised once the
                    // receiver runs reach this worker.
                    dfNFRcvr.OnLogRecord +=new OnLogRecordHandler(OnLogRecordHandler );
					dfNFRcvr.OnMissingPacketRcvr +=new EventHandler(OnMissingPacketRcvrHandler );
					dfNFRcvr.GetDeviceSNMPComm +=new JALNERO.Network.Netflow.Int.dGetDeviceSNMPComm(GetDeviceSNMPComm);
					dfNFRcvr.StartClient();
					m_NFRs.Add(dfNFRcvr);

					// udp_started shows whether the UDP listener actually came up on the
					// configured port.
					m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("netflow receiver loaded on port:{0} started:{1}", dfNFRcvr.port, dfNFRcvr.udp_started));
					
				}


				// For each chnl element, the dialup_* attributes are optional and default to
				// empty. email, server, login, password, ssl, auth, send, call and enabled are
				// required, and a missing one aborts the whole load through the outer catch.
				NFCS_AlertChannel dfAlertChnl;
                if (m_Config.SupportChannels == true)
                {
					xmlNodeList = root.SelectNodes("chnls/chnl");
					foreach(XmlNode xmlNode in xmlNodeList)
					{
						m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("loading alert channel {0}", xmlNode.Attributes["id"].Value) );
					
						dfAlertChnl = new NFCS_AlertChannel();
						dfAlertChnl.id =  xmlNode.Attributes["id"].Value;

						dfAlertChnl.dialup_connection  = xmlNode.Attributes["dialup_connection"] == null ? "" : xmlNode.Attributes["dialup_connection"].Value;
						dfAlertChnl.dialup_user        = xmlNode.Attributes["dialup_login"] == null ? "" : xmlNode.Attributes["dialup_login"].Value;
						dfAlertChnl.dialup_domain      = xmlNode.Attributes["dialup_domain"] == null ? "" : xmlNode.Attributes["dialup_domain"].Value;
						// Both dialup_password and password are passed through UnpString, matching
						// the PckString calls in SaveSettings.
						dfAlertChnl.dialup_password    = xmlNode.Attributes["dialup_password"] == null ? "" : dfHelper.UnpString(xmlNode.Attributes["dialup_password"].Value, typeof(dfWPlace).ToString(), this);
						dfAlertChnl.dialup_number      = xmlNode.Attributes["dialup_number"] == null ? "" : xmlNode.Attributes["dialup_number"].Value;

						dfAlertChnl.email = xmlNode.Attributes["email"].Value;
						dfAlertChnl.server = xmlNode.Attributes["server"].Value;
						dfAlertChnl.login = xmlNode.Attributes["login"].Value;
						dfAlertChnl.password = dfHelper.UnpString(xmlNode.Attributes["password"].Value,typeof(dfWPlace).ToString(),this);
						dfAlertChnl.useSSL = Convert.ToBoolean(xmlNode.Attributes["ssl"].Value);
						dfAlertChnl.AuthNeeded = Convert.ToBoolean(xmlNode.Attributes["auth"].Value);
						dfAlertChnl.SendEmail = Convert.ToBoolean(xmlNode.Attributes["send"].Value);
						dfAlertChnl.MakeCall = Convert.ToBoolean(xmlNode.Attributes["call"].Value);
						dfAlertChnl.Enabled = Convert.ToBoolean(xmlNode.Attributes["enabled"].Value);

						m_Channels.Add(dfAlertChnl);	
					}
                }

				NFCS_Sensor dfSensor;
                // Sensors are loaded under the same SupportChannels flag as the alert channels.
                if (m_Config.SupportChannels == true)
                {

                    xmlNodeList = root.SelectNodes("sensors/sensor");
                    foreach (XmlNode xmlNode in xmlNodeList)
                    {
                        // The numeric type attribute selects the subclass, and any number outside
                        // the listed cases creates a plain NFCS_Sensor. Because type is read here
                        // without a null check, a sensor element without it throws before the
                        // default of 0 further down is reached.
                        switch ((NFCS_SensorType)Convert.ToInt32(xmlNode.Attributes["type"].Value))
                        {
                            case NFCS_SensorType.Silence:
                                dfSensor = new NFCS_SensorSilence();
                                break;
                            case NFCS_SensorType.Scanner:
                                dfSensor = new NFCS_SensorScanner();
                                break;
                            case NFCS_SensorType.Overload:
                                dfSensor = new NFCS_SensorOverload();
                                break;
                            case NFCS_SensorType.DB:
                                // Only the DB sensor is handed m_MainDBstate, which was set up in
                                // the main DB block above.
                                dfSensor = new NFCS_SensorDB { DB = m_MainDBstate };
                                break;
                            default:
                                dfSensor = new NFCS_Sensor();
                                break;
                        }
                        // Every sensor, whatever its type, reports alerts through
                        // OnSensorAlertHandler.
                        dfSensor.OnSensorAlertEvent += new OnSensorAlertDelegate(OnSensorAlertHandler);

                    
                        dfSensor.id = xmlNode.Attributes["id"] == null ? "" : xmlNode.Attributes["id"].Value;
                        dfSensor.prm = xmlNode.Attributes["prm"] == null ? "" : xmlNode.Attributes["prm"].Value;
                        dfSensor.UseChannels = xmlNode.Attributes["channel"] == null ? false : Convert.ToBoolean(xmlNode.Attributes["channel"].Value);
						dfSensor.Type = (NFCS_SensorType)(xmlNode.Attributes["type"] == null ? 0 : Convert.ToInt32(xmlNode.Attributes["type"].Value));
                        // Defaults when absent: id and prm are empty, channel is false, and
                        // enabled is true.
                        dfSensor.Enabled = xmlNode.Attributes["enabled"] == null ? true : Convert.ToBoolean(xmlNode.Attributes["enabled"].Value);

                        m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("loading sensor {0}", dfSensor.Type.ToString()));

                        m_Sensors.Add(dfSensor);
                    }
                }

				if (m_Config.SupportAccessControl == true)
				{
					NFCuser xmlUser;
					// The list is cleared first, so users are replaced rather than merged on each
					// load.
					m_users.Clear();
				    xmlNodeList = root.SelectNodes("users/user");

					foreach (XmlNode xmlNode in xmlNodeList)
					{
						xmlUser = new NFCuser();
						xmlUser.name = xmlNode.Attributes["name"] == null ? "" : xmlNode.Attributes["name"].Value  ;
						xmlUser.password = xmlNode.Attributes["password"] == null ? "" : dfHelper.UnpString(xmlNode.Attributes["password"].Value, typeof(dfWPlace).ToString(), this);
						xmlUser.level =  xmlNode.Attributes["level"] == null ? 0 : Convert.ToInt32(xmlNode.Attributes["level"].Value) ;
						m_users.Add(xmlUser);
					}
					// With no user elements, two accounts with empty passwords are created: admin
					// at level 1 and user at level 0.
					if (m_users.Count() <= 0)
					{
						NFCuser adminUser;
						adminUser = new NFCuser();
						adminUser.name = "admin";
						adminUser.password = "";
						adminUser.level = 1;
						m_users.Add(adminUser);

						NFCuser user;
						user = new NFCuser();
						user.name = "user";
						user.password = "";
						user.level = 0;
						m_users.Add(user);
					}
				}
					


                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " +  String.Format("settings load completed", new object[] { }));
               
                // The message types are registered with m_WPComm only on the successful path,
                // after Listen has already been called at the wpcomm step.
                m_WPComm.KnownTypes.Add(typeof(dc_GallalinNFCmsgs));
				m_WPComm.KnownTypes.Add(typeof(dc_Devices));
				m_WPComm.KnownTypes.Add(typeof(dc_Device));
				m_WPComm.KnownTypes.Add(typeof(dc_InterfaceList));
				m_WPComm.KnownTypes.Add(typeof(dc_Interface));
				m_WPComm.KnownTypes.Add(typeof(dc_Interface_CacheInfo));
				m_WPComm.KnownTypes.Add(typeof(dc_TableRow));
				m_WPComm.KnownTypes.Add(typeof(dc_DataTable));
				m_WPComm.KnownTypes.Add(typeof(dc_DataTables));

			

				if (m_Config.IamService == true) eventLog1.WriteEntry(String.Format("settings load completed", new object[]{}) );
			
				return true;
			}
			catch(Exception ex)
			{
			
                // Reached by any exception, including a missing required element or attribute. The
                // failure is written to the event log when running as a service; otherwise it is
                // shown in a message box.
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("settings load failed : {0}", ex.Message)  );
				if (m_Config.IamService == true ) 
					eventLog1.WriteEntry(String.Format("settings load failed : {0}", ex.Message) );
				else
					MessageBox.Show(ex.Message,"Gallalin NF Receiver",MessageBoxButtons.OK,MessageBoxIcon.Error );
			
				return false;
			}
		}
		/// <summary>
		/// Writes the full settings file from the current in-memory state. It uses the same folder
		/// rule as LoadSettings but does not update the m_Config file names. Returns false and logs
		/// when building or saving the file throws.
		/// </summary>
		public bool SaveSettings()
		{


			string settingsfile;
			if (m_Config.UseBasePathForSettings == true)
			{
				settingsfile = AppDomain.CurrentDomain.BaseDirectory+"\\"+m_Config.SetFileName;
			}
			else
			{
				settingsfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)+"\\Gallalin\\"+m_Config.SetFileName;
			}

            m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("save settings to {0}", settingsfile));
			
			
			try
			{
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml("<root></root>");

				
				//head
				XmlElement head = xmldoc.CreateElement("head");
				XmlAttribute ver = xmldoc.CreateAttribute("ver");
				// The fixed version "1.0" is the only value the check in LoadSettings accepts.
				ver.Value = "1.0";
				head.Attributes.Append(ver);
				XmlAttribute tname = xmldoc.CreateAttribute("name");
				tname.Value = "Gallalin.NFC.Client Settings";
				head.Attributes.Append(tname);

				//wpcomm
				XmlElement wpcomm = xmldoc.CreateElement("wpcomm");
				XmlAttribute port = xmldoc.CreateAttribute("port");
				port.Value = Convert.ToString(m_WPComm.LocalPort);
				wpcomm.Attributes.Append(port);
				
				//aggregator
				XmlElement aggregator = xmldoc.CreateElement("aggregator");
				XmlAttribute enabled = xmldoc.CreateAttribute("enabled");
				// Convert.ToString on a bool writes "True"/"False", which Convert.ToBoolean reads
				// back on load.
				enabled.Value = Convert.ToString(m_Aggregator.Enabled);
				aggregator.Attributes.Append(enabled);
				XmlAttribute include_port_info = xmldoc.CreateAttribute("include_port_info");
				include_port_info.Value = Convert.ToString(m_AppsTable.m_IncludePortInfo );
				aggregator.Attributes.Append(include_port_info);
    

				//shortmode
				XmlElement shortmode = xmldoc.CreateElement("shortmode");
				XmlAttribute shortmode_enabled = xmldoc.CreateAttribute("enabled");
				shortmode_enabled.Value = Convert.ToString(m_ShortMode.Enabled);
				shortmode.Attributes.Append(shortmode_enabled);

				//db_cleanup
				XmlElement db_cleanup = xmldoc.CreateElement("db_cleanup");
				XmlAttribute db_cleanup_enabled = xmldoc.CreateAttribute("enabled");
				XmlAttribute db_cleanup_length = xmldoc.CreateAttribute("length");
				db_cleanup_enabled.Value = Convert.ToString(m_dbCleanup.Enabled);
				db_cleanup_length.Value = Convert.ToString(m_dbCleanup.Length);
				db_cleanup.Attributes.Append(db_cleanup_enabled);
				db_cleanup.Attributes.Append(db_cleanup_length);

				//db_failover
				XmlElement db_failover = xmldoc.CreateElement("db_failover");
				XmlAttribute db_failover_connection_string = xmldoc.CreateAttribute("connection_string");
				// The failover connection string is written whether or not failover is supported,
				// taken from m_FOverDBstate.
				db_failover_connection_string.Value = dfHelper.PckString(m_FOverDBstate.ConnectionString, typeof(dfWPlace).ToString(), this);
				db_failover.Attributes.Append(db_failover_connection_string);

				//db_main
				XmlElement db_main = xmldoc.CreateElement("db_main");
				XmlAttribute db_main_connection_string = xmldoc.CreateAttribute("connection_string");
				db_main_connection_string.Value = dfHelper.PckString(m_MainDBstate.ConnectionString, typeof(dfWPlace).ToString(), this);
				db_main.Attributes.Append(db_main_connection_string);
				XmlAttribute db_main_enabled = xmldoc.CreateAttribute("enabled");
				// Only state_off_admin writes "0". Every other state, including failed, unknown or
				// disabled, writes "1", which makes LoadSettings try to open the main DB.
				if (m_MainDBstate.State == NFC_DBState.state_off_admin)
				{
					db_main_enabled.Value = "0";
				}
				else
				{
					db_main_enabled.Value = "1";
				}
				db_main.Attributes.Append(db_main_enabled);


				//add to root
				xmldoc.DocumentElement.AppendChild(head);

				xmldoc.DocumentElement.AppendChild(wpcomm);

				xmldoc.DocumentElement.AppendChild (aggregator);

				xmldoc.DocumentElement.AppendChild(shortmode);

				xmldoc.DocumentElement.AppendChild(db_cleanup);

				xmldoc.DocumentElement.AppendChild(db_failover);

				xmldoc.DocumentElement.AppendChild(db_main);

				//nfls
				XmlElement nfls = xmldoc.CreateElement("nfls");
				// One nfl element per receiver in m_NFRs, carrying only port and id.
				foreach(DFNetflowReceiver  nfrc in m_NFRs)
				{
					XmlElement nfl = xmldoc.CreateElement("nfl");
					
					XmlAttribute nfl_port = xmldoc.CreateAttribute("port");
					nfl_port.Value = Convert.ToString(nfrc.port);
					nfl.Attributes.Append(nfl_port);
					XmlAttribute nfl_id = xmldoc.CreateAttribute("id");
					nfl_id.Value = nfrc.id;
					nfl.Attributes.Append(nfl_id);
					
					
					nfls.AppendChild(nfl);
				}
				
				xmldoc.DocumentElement.AppendChild(nfls);
				
				//alert channels
				XmlElement chnls = xmldoc.CreateElement("chnls");
				// Channels are always written, regardless of SupportChannels. Every attribute is
				// emitted, including empty dialup values, so a reload sees the same values.
				foreach( NFCS_AlertChannel chnl in m_Channels)
				{
					XmlElement xmlChnl = xmldoc.CreateElement("chnl");
					
					XmlAttribute chnl_id = xmldoc.CreateAttribute("id");
					chnl_id.Value = chnl.id;
					xmlChnl.Attributes.Append(chnl_id);
				
					XmlAttribute chnl_email = xmldoc.CreateAttribute("email");
					chnl_email.Value = chnl.email;
					xmlChnl.Attributes.Append(chnl_email);

					XmlAttribute chnl_server = xmldoc.CreateAttribute("server");
					chnl_server.Value = chnl.server;
					xmlChnl.Attributes.Append(chnl_server);
					
					XmlAttribute chnl_login = xmldoc.CreateAttribute("login");
					chnl_login.Value = chnl.login;
					xmlChnl.Attributes.Append(chnl_login);

					XmlAttribute chnl_password = xmldoc.CreateAttribute("password");
					chnl_password.Value = dfHelper.PckString(chnl.password,typeof(dfWPlace).ToString(),this);
					xmlChnl.Attributes.Append(chnl_password);

					XmlAttribute dialup_connection = xmldoc.CreateAttribute("dialup_connection");
					dialup_connection.Value = chnl.dialup_connection;
					xmlChnl.Attributes.Append(dialup_connection);

					XmlAttribute dialup_login = xmldoc.CreateAttribute("dialup_login");
					dialup_login.Value = chnl.dialup_user;
					xmlChnl.Attributes.Append(dialup_login);

					XmlAttribute dialup_domain = xmldoc.CreateAttribute("dialup_domain");
					dialup_domain.Value = chnl.dialup_domain;
					xmlChnl.Attributes.Append(dialup_domain);

					XmlAttribute dialup_password = xmldoc.CreateAttribute("dialup_password");
					dialup_password.Value = dfHelper.PckString(chnl.dialup_password, typeof(dfWPlace).ToString(), this);
					xmlChnl.Attributes.Append(dialup_password);

					XmlAttribute dialup_number = xmldoc.CreateAttribute("dialup_number");
					dialup_number.Value = chnl.dialup_number;
					xmlChnl.Attributes.Append(dialup_number);

					XmlAttribute chnl_ssl= xmldoc.CreateAttribute("ssl");
					chnl_ssl.Value = Convert.ToString(chnl.useSSL);
					xmlChnl.Attributes.Append(chnl_ssl);

					XmlAttribute chnl_call = xmldoc.CreateAttribute("call");
					chnl_call.Value = Convert.ToString(chnl.MakeCall);
					xmlChnl.Attributes.Append(chnl_call);

					XmlAttribute chnl_auth = xmldoc.CreateAttribute("auth");
					chnl_auth.Value = Convert.ToString(chnl.AuthNeeded);
					xmlChnl.Attributes.Append(chnl_auth);
				
					XmlAttribute chnl_send= xmldoc.CreateAttribute("send");
					chnl_send.Value = Convert.ToString(chnl.SendEmail);
					xmlChnl.Attributes.Append(chnl_send);
				
					XmlAttribute chnl_enabled = xmldoc.CreateAttribute("enabled");
					chnl_enabled.Value = Convert.ToString(chnl.Enabled);
					xmlChnl.Attributes.Append(chnl_enabled);
				

					chnls.AppendChild(xmlChnl);
				}
				xmldoc.DocumentElement.AppendChild(chnls);

				
				//sensors
				XmlElement sensors = xmldoc.CreateElement("sensors");
				foreach( NFCS_Sensor dfSensor in m_Sensors)
				{
					XmlElement sensor = xmldoc.CreateElement("sensor");
					
					XmlAttribute sensor_id = xmldoc.CreateAttribute("id");
					sensor_id.Value = dfSensor.id;
					sensor.Attributes.Append(sensor_id);

					XmlAttribute sensor_enabled = xmldoc.CreateAttribute("enabled");
					sensor_enabled.Value = Convert.ToString(dfSensor.Enabled);
					sensor.Attributes.Append(sensor_enabled);

					XmlAttribute sensor_type= xmldoc.CreateAttribute("type");
					// The type is stored as its integer value, which is what the switch in
					// LoadSettings converts back.
					sensor_type.Value = Convert.ToString((int)dfSensor.Type );
					sensor.Attributes.Append(sensor_type);

					XmlAttribute sensor_prm = xmldoc.CreateAttribute("prm");
					sensor_prm.Value = dfSensor.prm;
					sensor.Attributes.Append(sensor_prm);

					XmlAttribute sensor_channel = xmldoc.CreateAttribute("channel");
					sensor_channel.Value = Convert.ToString(dfSensor.UseChannels);
					sensor.Attributes.Append(sensor_channel);
				
					sensors.AppendChild(sensor);
				}
				xmldoc.DocumentElement.AppendChild(sensors);

				XmlElement users = xmldoc.CreateElement("users");
				// Passwords go through PckString, the counterpart of the UnpString call on load.
				foreach (NFCuser user in m_users)
				{
					XmlElement xmlUser = xmldoc.CreateElement("user");

					XmlAttribute xmlUser_name = xmldoc.CreateAttribute("name");
					xmlUser_name.Value = user.name;
					xmlUser.Attributes.Append(xmlUser_name);

					XmlAttribute xmlUser_password = xmldoc.CreateAttribute("password");
					xmlUser_password.Value = dfHelper.PckString(user.password, typeof(dfWPlace).ToString(), this);
					xmlUser.Attributes.Append(xmlUser_password);


					XmlAttribute xmlUser_level = xmldoc.CreateAttribute("level");
					xmlUser_level.Value = user.level.ToString();
					xmlUser.Attributes.Append(xmlUser_level);

					users.AppendChild(xmlUser);
				}
				xmldoc.DocumentElement.AppendChild(users);


				// XmlDocument.Save overwrites an existing file. A missing folder or an access
				// error is caught below.
				xmldoc.Save(settingsfile);

				
				return true;
			}
			catch(Exception ex)
			{
				m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("save settings failed {0} {1}", settingsfile, ex.Message));
				

				return false;

			}


		}
		/// <summary>
		/// Returns a result object instead of throwing: Success is true only when a non-empty
		/// license was received and written to disk.
		/// </summary>
		public NFCGetLicenseResult GetTrialLic(string inVer)
		{
			// Starts from a failure result, so every early return reports Success = false.
			NFCGetLicenseResult rv = new NFCGetLicenseResult();
			rv.Success = false;
			rv.Message = "Unknown error";

			string strVerAllowed = inVer;



			// Only the three exact strings "NFM 1.0", "NFC 1.0" and "NFV 1.0" pass; anything else
			// returns before any network call.
			if ((inVer != "NFM 1.0") && (inVer != "NFC 1.0" ) && (inVer != "NFV 1.0"))
			{
				rv.Message = "Requested version is not allowed for this installation. : " + inVer;
				return rv;
			}
			
			try 
			{
                string url = "http://www.license-server.example/sec/get_license.aspx";

				HttpWebRequest req = (HttpWebRequest) WebRequest.Create(url);

				req.Method = "POST";

				req.ContentType = @"application/x-www-form-urlencoded";

				// Form-encoded body: cmd, the requested version, and prm built by PckStringA from
				// GetSystemID(m_kversion) and m_kstring.
				string strPost =@"cmd=GetTrial&ver=" + strVerAllowed +
					            "&prm=" + dfHelper.PckStringA(dfHelper.GetSystemID(m_kversion),m_kstring);


				// ContentLength counts characters, while the writer below encodes ASCII at one
				// byte per character, so the two match for ASCII text.
				req.ContentLength = strPost.Length;

				System.IO.StreamWriter stOut = new System.IO.StreamWriter(req.GetRequestStream(), System.Text.Encoding.ASCII);

				stOut.Write(strPost);

				stOut.Close();

				System.IO.StreamReader stIn = new System.IO.StreamReader(req.GetResponse().GetResponseStream() );

				string rTxt = stIn.ReadToEnd();
				stIn.Close();

                // Only the first CRLF-separated line of the reply is used. It is passed to
                // UnpStringA with m_kstring followed by the system ID.
                string[] rTxtA = rTxt.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                
                rTxt = dfHelper.UnpStringA(rTxtA[0], m_kstring + dfHelper.GetSystemID(m_kversion));
				
				// An empty result from UnpStringA is reported as failure, and no file is written.
				if (rTxt != "")
				{
					// The file holds a first line "1.0.18" and then the text re-packed by
					// PckStringA with the same second argument. The path replaces ".exe" in the
					// main module's file name, for example C:\svc\nfc.exe becomes C:\svc\nfc.lic.
					rTxt = "1.0.18" + "\r\n" + dfHelper.PckStringA(rTxt, m_kstring + dfHelper.GetSystemID(m_kversion));
					System.IO.File.WriteAllText(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Replace(".exe", ".lic"), rTxt);
				}
				else
				{
					rv.Success = false;
					rv.Message = "Received license is empty. Try again later.";
					return rv;
				}
				rv.Success = true;
				rv.Message = "License received.";
				// MapFSet runs only after the license file has been written.
				MapFSet();
				return rv;
			}
			catch(Exception ex)
			{
				rv.Success = false;
				rv.Message = ex.Message;
				return rv;
			}
		}
	}
}

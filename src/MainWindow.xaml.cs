/*
 * Drives a desktop test window for a pool-control HTTP API. Button handlers copy form fields into
 * request objects, and RunAPI posts each one as JSON to the selected server plus a call name, logs
 * the request and reply, and hands the decoded reply to a matching Fill or Check method that
 * updates the window. The window's controls are the only shared state: rows that FillPoolConfig
 * creates are later matched by device number in FillPoolStatus, so a configuration load must come
 * before status values can appear in the grids. Actions still waiting to execute stay in the
 * pending grid until a status query reports a final outcome, and every request blocks the UI
 * thread until its reply is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.Net;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace APITester
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds the server list from the process's friendly name. A name containing MJP gets only
        /// the telriro server, one containing CMP gets only the astral server, and any other name
        /// gets all four, including the localhost debug endpoint. MJP is tested first, so a name
        /// holding both strings takes that branch.
        /// </summary>
        public MainWindow()
        {
            // Must run first, because it creates the named controls such as titleLabel and
            // serverTextBox that the code below uses.
            InitializeComponent();

            //create the allowed server options
            ComboBoxItem astralOption = new ComboBoxItem();
            astralOption.Content = "https://www.service-one.example/api";
            ComboBoxItem telriroOption = new ComboBoxItem();
            telriroOption.Content = "https://www.service-two.example/api";
            ComboBoxItem testOption = new ComboBoxItem();
            testOption.Content = "https://test.service-staging.example/api";
            ComboBoxItem debugOption = new ComboBoxItem();
            // The debug entry is the only option whose address starts with the localhost prefix,
            // which RunAPI checks to decide how certificate errors are handled.
            debugOption.Content = "https://localhost:44360/gateway/protocolv2.svc";

            //set title logo and server based on build conditions
            if (AppDomain.CurrentDomain.FriendlyName.Contains("MJP"))
            {
                //MyTelriroPool
                titleLabel.Content = "MyTelriroPool API Test Utility";
                telriroLogo.Visibility = Visibility.Visible;
                serverTextBox.Items.Add(telriroOption);
            }
            else if (AppDomain.CurrentDomain.FriendlyName.Contains("CMP"))
            {
                //ConnectMyPool
                titleLabel.Content = "ConnectMyPool API Test Utility";
                astralLogo.Visibility = Visibility.Visible;
                serverTextBox.Items.Add(astralOption);
            }
            else
            {
                titleLabel.Content = "ConnectMyPool API Test Utility";
                astralLogo.Visibility = Visibility.Visible;
                serverTextBox.Items.Add(astralOption);
                serverTextBox.Items.Add(telriroOption);
                serverTextBox.Items.Add(testOption);
                serverTextBox.Items.Add(debugOption);
            }
            // Index 0 is the first option added by whichever branch ran, so the list always starts
            // with a server selected.
            serverTextBox.SelectedIndex = 0;

        }

        /// <summary>
        /// Sends only the API code to the poolconfig call; a successful reply rebuilds every
        /// configuration grid through FillPoolConfig.
        /// </summary>
        private void LoadConfiguration(object sender, RoutedEventArgs e)
        {
            APIConnectPoolConfig configData = new APIConnectPoolConfig();
            configData.pool_api_code = apiCodeTextBox.Text;
            RunAPI(configData, "poolconfig");
        }

        private void LoadStatus(object sender, RoutedEventArgs e)
        {
            APIConnectPoolStatus statusData = new APIConnectPoolStatus();
            statusData.pool_api_code = apiCodeTextBox.Text;

            // IsChecked is a nullable bool, so Equals(true) sends Celsius both when the box is
            // unchecked and when it is indeterminate.
            if (fahrCheckBox.IsChecked.Equals(true))
            {
                statusData.temperature_scale = APITemperatureScale.Fahrenheight;
            }
            else
            {
                statusData.temperature_scale = APITemperatureScale.Celcius;
            }

            RunAPI(statusData, "poolstatus");
        }

        private void SendAction(object sender, RoutedEventArgs e)
        {
            APIConnectPoolAction actionData = new APIConnectPoolAction();
            actionData.pool_api_code = apiCodeTextBox.Text;
            ComboBoxItem actionItem = (ComboBoxItem)actionTextBox.SelectedItem;
            // The chosen action item's Tag carries its numeric action code; Convert.ToInt64 turns
            // a null Tag into 0.
            actionData.action_code = Convert.ToInt64(actionItem.Tag);
            long deviceNum = 0;
            // A failed parse leaves deviceNum at 0, so text such as "abc" or an empty box sends
            // device 0.
            long.TryParse(deviceTextBox.Text, out deviceNum);
            actionData.device_number = deviceNum;
            actionData.value = valueTextBox.Text;

            if (fahrCheckBox.IsChecked.Equals(true))
            {
                actionData.temperature_scale = APITemperatureScale.Fahrenheight;
            }
            else
            {
                actionData.temperature_scale = APITemperatureScale.Celcius;
            }

            actionData.wait_for_execution = waitCheckBox.IsChecked.Value;
            // RunAPI returns only after the reply has been handled, and CheckPoolAction reads the
            // action, device and value fields to build a pending row, so these resets must stay
            // after the call.
            RunAPI(actionData, "poolaction");

            actionTextBox.SelectedIndex = 0;
            deviceTextBox.Text = "";
            valueTextBox.Text = "";
        }

        private void SendActionStatus(object sender, RoutedEventArgs e)
        {
            if (pendingDataGrid.SelectedItems.Count > 0)
            {
                // Reads the row through SelectedIndex, which is the first selected row when
                // several are selected.
                ActionDataItem item = (ActionDataItem)pendingDataGrid.Items[pendingDataGrid.SelectedIndex];
                APIConnectPoolActionStatus actionStatusData = new APIConnectPoolActionStatus();
                actionStatusData.pool_api_code = apiCodeTextBox.Text;
                actionStatusData.action_number = item.ActionNumber;
                // RunAPI casts this object back to APIConnectPoolActionStatus to pass the action
                // number on to CheckPoolActionStatus, so this call must keep sending that type.
                RunAPI(actionStatusData, "poolactionstatus");
            }
            else
            {
                MessageBox.Show("No action selected", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the address as the server combo box text plus "/" plus apiCall, so a base ending
        /// in /api with "poolstatus" posts to .../api/poolstatus. A success status leads to a
        /// nonzero failure_code check and then a second decode into the type for apiCall;
        /// transport, parse and handler exceptions all end in the catch, which logs and shows the
        /// chained messages.
        /// </summary>
        private void RunAPI(object connectData, string apiCall)
        {
            string fullAPI = serverTextBox.Text + "/" + apiCall;

            logTextBox.AppendText("======================================================" + Environment.NewLine);
            logTextBox.AppendText("API CALL: " + apiCall + Environment.NewLine + Environment.NewLine);

            JavaScriptSerializer js = new JavaScriptSerializer();
            string jsonString = js.Serialize(connectData);

            HttpClient httpClient = new HttpClient();
            var requestData = new StringContent(jsonString, Encoding.UTF8, "application/json");

            // Worked out once per call and captured by the validation callback below.
            bool isLocalServer = fullAPI.StartsWith("https://localhost", StringComparison.OrdinalIgnoreCase);
            // ServicePointManager's callback is process-wide, so each call replaces the previous
            // one. It accepts a certificate without policy errors, and for a localhost address it
            // accepts the certificate whatever the errors.
            ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback
                    (
                       delegate (object certSender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                       { return sslPolicyErrors == SslPolicyErrors.None || isLocalServer; }
                    );

            // These are the content headers of the body, such as the Content-Type that
            // StringContent sets from the UTF-8 encoding and JSON media type.
            logTextBox.AppendText("REQUEST HEADERS: " + Environment.NewLine + requestData.Headers.ToString() + Environment.NewLine + Environment.NewLine);
            logTextBox.AppendText("REQUEST BODY: " + Environment.NewLine + FormatOutput(jsonString) + Environment.NewLine + Environment.NewLine);

            try
            {
                // The wait cursor covers the .Result below, which blocks the UI thread until the
                // server answers or the request fails.
                Mouse.OverrideCursor = Cursors.Wait;

                //send the request
                var responseMessage = httpClient.PostAsync(fullAPI, requestData).Result;
                // Restored before any decoding so an exception thrown later still leaves the
                // normal cursor; the catch resets it again for failures in the send itself.
                Mouse.OverrideCursor = Cursors.Arrow;
                if (responseMessage.IsSuccessStatusCode)
                {
                    string jsonResponse = responseMessage.Content.ReadAsStringAsync().Result;

                    logTextBox.AppendText("RESPONSE HEADERS: " + Environment.NewLine + responseMessage.Content.Headers.ToString() + Environment.NewLine + Environment.NewLine);
                    logTextBox.AppendText("RESPONSE BODY: " + Environment.NewLine + FormatOutput(jsonResponse) + Environment.NewLine + Environment.NewLine);

                    //Test for errors
                    APIErrorResponse error = (APIErrorResponse)js.Deserialize(jsonResponse, typeof(APIErrorResponse));
                    // Every successful reply is first read as the error shape, where 0 means no
                    // failure, and the same text is then decoded again as the call's own type. An
                    // apiCall that matches no branch below is logged with nothing else shown.
                    if (error.failure_code == 0)
                    {
                        if (apiCall == "poolconfig")
                        {
                            APIPoolConfig poolConfig = (APIPoolConfig)js.Deserialize(jsonResponse, typeof(APIPoolConfig));
                            FillPoolConfig(poolConfig);
                        }
                        else if (apiCall == "poolstatus")
                        {
                            APIPoolStatus poolStatus = (APIPoolStatus)js.Deserialize(jsonResponse, typeof(APIPoolStatus));
                            FillPoolStatus(poolStatus);
                        }
                        else if (apiCall == "poolaction")
                        {
                            APIPoolAction poolAction = (APIPoolAction)js.Deserialize(jsonResponse, typeof(APIPoolAction));
                            CheckPoolAction(poolAction);
                        }
                        else if (apiCall == "poolactionstatus")
                        {
                            APIPoolActionStatus poolActionStatus = (APIPoolActionStatus)js.Deserialize(jsonResponse, typeof(APIPoolActionStatus));
                            // The cast holds because SendActionStatus is the only caller of this
                            // call name, and it sends that type.
                            CheckPoolActionStatus(poolActionStatus, (APIConnectPoolActionStatus)connectData);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Server responded with the following error:" + Environment.NewLine + Environment.NewLine +
                                          error.failure_code + " - " + error.failure_description, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // In this path the reply body is never read, so only the status code and
                    // reason phrase reach the log.
                    logTextBox.AppendText("Connection to server failed:" + Environment.NewLine + Environment.NewLine +
                                             responseMessage.StatusCode + " - " + responseMessage.ReasonPhrase + Environment.NewLine);
                    MessageBox.Show("Connection to server failed:" + Environment.NewLine + Environment.NewLine +
                                     responseMessage.StatusCode + " - " + responseMessage.ReasonPhrase, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                // ExceptionString walks the whole inner-exception chain, which matters because
                // .Result wraps network failures in an AggregateException.
                logTextBox.AppendText(ExceptionString(ex) + Environment.NewLine);
                MessageBox.Show(ExceptionString(ex), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates one row per configured heater, solar system, channel, valve, lighting zone and
        /// favourite, holding only numbers and names; FillPoolStatus later fills modes and
        /// temperatures into these rows by number. A null list in the reply makes its foreach
        /// throw, which RunAPI's catch reports.
        /// </summary>
        private void FillPoolConfig(APIPoolConfig poolConfig)
        {
            // Clearing first keeps repeated loads from stacking duplicate rows and also blanks the
            // status text boxes, which would otherwise still describe a previous pool.
            ClearAllItems();

            poolSpaEnabledCheckBox.IsChecked = poolConfig.pool_spa_selection_enabled;
            heatCoolEnabledCheckBox.IsChecked = poolConfig.heat_cool_selection_enabled;

            hasHeatersCheckBox.IsChecked = poolConfig.has_heaters;
            hasSolarCheckBox.IsChecked = poolConfig.has_solar_systems;
            hasChannelsCheckBox.IsChecked = poolConfig.has_channels;
            hasValvesCheckBox.IsChecked = poolConfig.has_valves;
            hasLightingZonesCheckBox.IsChecked = poolConfig.has_lighting_zones;
            hasFavoritesCheckBox.IsChecked = poolConfig.has_favourites;

            foreach (APIPoolHeaterConfig heaterConfig in poolConfig.heaters)
            {
                HeaterDataItem item = new HeaterDataItem();
                item.HeaterNumber = heaterConfig.heater_number;
                heatersDataGrid.Items.Add(item);
            }

            foreach (APIPoolSolarConfig solarConfig in poolConfig.solar_systems)
            {
                SolarDataItem item = new SolarDataItem();
                item.SolarNumber = solarConfig.solar_number;
                solarDataGrid.Items.Add(item);
            }

            foreach (APIPoolChannelConfig channelConfig in poolConfig.channels)
            {
                channelsDataGrid.Items.Add(new ChannelDataItem()
                {
                    ChannelNumber = channelConfig.channel_number,
                    Function = channelConfig.function,
                    Name = channelConfig.name
                });
            }

            foreach (APIPoolValveConfig valveConfig in poolConfig.valves)
            {
                valvesDataGrid.Items.Add(new ValveDataItem()
                {
                    ValveNumber = valveConfig.valve_number,
                    Function = valveConfig.function,
                    Name = valveConfig.name
                });
            }

            foreach (APIPoolLightingZoneConfig lightConfig in poolConfig.lighting_zones)
            {
                // Builds one line per color, so colors 1 Red and 2 Blue give "1 - Red" and "2 -
                // Blue" on separate lines; ShowAvailableColors displays this text.
                string availColors = "";
                foreach (APILightingZoneColor color in lightConfig.colors_available)
                {
                    availColors += color.color_number.ToString() + " - " + color.color_name + Environment.NewLine;
                }
                lightZoneDataGrid.Items.Add(new LightingZoneDataItem()
                {
                    LightingZoneNumber = lightConfig.lighting_zone_number,
                    Name = lightConfig.name,
                    ColorEnabled = lightConfig.color_enabled,
                    AvailableColors = availColors
                });
            }

            foreach (APIFavourite fav in poolConfig.favourites)
            {
                favouriteDataGrid.Items.Add(new FavouriteDataItem()
                {
                    FavouriteNumber = fav.favourite_number,
                    Name = fav.name
                });
            }

            MessageBox.Show("Loaded Pool Configuration", "Completed", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Updates existing rows in place by matching device numbers and adds no rows, so status
        /// for a device missing from a grid is dropped, and before any configuration load only the
        /// four text boxes change. The inner loops do not break, so every row carrying the same
        /// number is updated.
        /// </summary>
        private void FillPoolStatus(APIPoolStatus poolStatus)
        {                 
            currentFavouriteTextBox.Text = poolStatus.active_favourite.ToString();
            poolSpaTextBox.Text = poolStatus.pool_spa_selection.ToString();
            poolTempTextBox.Text = poolStatus.temperature.ToString();
            heatCoolTempTextBox.Text = poolStatus.heat_cool_selection.ToString();

            //Heaters
            foreach (APIPoolHeaterStatus heaterStatus in poolStatus.heaters)
            {
                for (int i = 0; i < heatersDataGrid.Items.Count; i++)
                {
                    HeaterDataItem item = (HeaterDataItem)heatersDataGrid.Items[i];
                    if (item.HeaterNumber == heaterStatus.heater_number)
                    {
                        item.Mode = heaterStatus.mode;
                        item.SetTemperature = heaterStatus.set_temperature;
                        item.SpaSetTemperature = heaterStatus.spa_set_temperature;
                    }
                }
            }
            // Refresh re-reads the items so the changed property values show in the grid.
            heatersDataGrid.Items.Refresh();
           
            //Solar
            foreach (APIPoolSolarStatus solarStatus in poolStatus.solar_systems)
            {
                for (int i = 0; i < solarDataGrid.Items.Count; i++)
                {
                    SolarDataItem item = (SolarDataItem)solarDataGrid.Items[i];
                    if (item.SolarNumber == solarStatus.solar_number)
                    {
                        item.Mode = solarStatus.mode;
                        item.SetTemperature = solarStatus.set_temperature;
                    }
                }
            }
            solarDataGrid.Items.Refresh();

            //channels
            foreach (APIPoolChannelStatus channelStatus in poolStatus.channels)
            {
                for (int i = 0; i < channelsDataGrid.Items.Count; i++)
                {
                    ChannelDataItem item = (ChannelDataItem)channelsDataGrid.Items[i];
                    if (item.ChannelNumber == channelStatus.channel_number)
                    {
                        item.Mode = channelStatus.mode;
                    }
                }
            }
            channelsDataGrid.Items.Refresh();

            //valves
            foreach (APIPoolValveStatus valveStatus in poolStatus.valves)
            {
                for (int i = 0; i < valvesDataGrid.Items.Count; i++)
                {
                    ValveDataItem item = (ValveDataItem)valvesDataGrid.Items[i];
                    if (item.ValveNumber == valveStatus.valve_number)
                    {
                        item.Mode = valveStatus.mode;
                    }
                }
            }
            valvesDataGrid.Items.Refresh();

            //lighting zones
            foreach (APIPoolLightingZoneStatus lightStatus in poolStatus.lighting_zones)
            {
                for (int i = 0; i < lightZoneDataGrid.Items.Count; i++)
                {
                    LightingZoneDataItem item = (LightingZoneDataItem)lightZoneDataGrid.Items[i];
                    if (item.LightingZoneNumber == lightStatus.lighting_zone_number)
                    {
                        item.Mode = lightStatus.mode;
                        item.Color = lightStatus.color;
                    }
                }
            }
            lightZoneDataGrid.Items.Refresh();


            MessageBox.Show("Loaded Pool Status", "Completed", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Waiting and timed-out actions get a pending row keyed by the action number from the
        /// reply, which SendActionStatus later sends back to query the action. Other statuses only
        /// show a message.
        /// </summary>
        private void CheckPoolAction(APIPoolAction poolAction)
        {
            if (poolAction.execution_status == APIExecutionStatuses.WaitingForExection || poolAction.execution_status == APIExecutionStatuses.ExecutionTimeOut)
            {
                //waiting for execution, add to wait list
                ComboBoxItem actionItem = (ComboBoxItem) actionTextBox.SelectedItem;
                // Parses the device text again, which SendAction has not reset yet, giving the
                // same number that was sent, including 0 for unparsable text.
                long device = 0;
                long.TryParse(deviceTextBox.Text, out device);
                pendingDataGrid.Items.Add(new ActionDataItem()
                {
                    ActionNumber = poolAction.action_number,
                    Name = actionItem.Content.ToString(),
                    Device = device,
                    Value = valueTextBox.Text
                });
            }

            // A status matching no case shows nothing.
            switch (poolAction.execution_status)
            {
                case APIExecutionStatuses.WaitingForExection:
                    MessageBox.Show("Action is waiting for execution", "Status", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;

                case APIExecutionStatuses.ExecutedSucessfully:
                    MessageBox.Show("Action has successfully executed", "Status", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;

                case APIExecutionStatuses.ExecutionFailed:
                    MessageBox.Show("Action has failed", "Status", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                case APIExecutionStatuses.ExecutionTimeOut:
                    MessageBox.Show("Action has timed out waiting for execution.  Action is still waiting for exection", "Status", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;

                case APIExecutionStatuses.InvalidInstruction:
                    MessageBox.Show("Invalid Action", "Status", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the same messages as CheckPoolAction, then drops the pending row once the status
        /// is final. The row is found through the action number the request sent, not through any
        /// field of the reply.
        /// </summary>
        private void CheckPoolActionStatus(APIPoolActionStatus poolActionStatus, APIConnectPoolActionStatus connectData)
        {
            switch (poolActionStatus.execution_status)
            {
                case APIExecutionStatuses.WaitingForExection:
                    MessageBox.Show("Action is waiting for execution", "Status", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;

                case APIExecutionStatuses.ExecutedSucessfully:
                    MessageBox.Show("Action has successfully executed", "Status", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;

                case APIExecutionStatuses.ExecutionFailed:
                    MessageBox.Show("Action has failed", "Status", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                case APIExecutionStatuses.ExecutionTimeOut:
                    MessageBox.Show("Action has timed out waiting for execution.  Action is still waiting for exection", "Status", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;

                case APIExecutionStatuses.InvalidInstruction:
                    MessageBox.Show("Invalid Action", "Status", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                default:
                    break;
            }

            // Statuses 0 and 3 keep the row pending, as in CheckPoolAction; any other removes it.
            // Only the first row with a matching action number is removed. The break also ends the
            // loop before the shifted collection is indexed again.
            if (poolActionStatus.execution_status != APIExecutionStatuses.WaitingForExection && poolActionStatus.execution_status != APIExecutionStatuses.ExecutionTimeOut)
            {
                //remove from wait list
                for (int i = 0; i < pendingDataGrid.Items.Count; i++)
                {
                    ActionDataItem item = (ActionDataItem)pendingDataGrid.Items[i];
                    if (item.ActionNumber == connectData.action_number)
                    {
                        pendingDataGrid.Items.Remove(item);
                        break;
                    }
                }
                pendingDataGrid.Items.Refresh();
            }
        }

        /// <summary>
        /// The pending grid and the log are left alone, so actions still waiting survive a new
        /// configuration load.
        /// </summary>
        private void ClearAllItems()
        {
            //clear out all data items
            poolSpaEnabledCheckBox.IsChecked = false;
            heatCoolEnabledCheckBox.IsChecked = false;

            hasHeatersCheckBox.IsChecked = false;
            hasSolarCheckBox.IsChecked = false;
            hasChannelsCheckBox.IsChecked = false;
            hasValvesCheckBox.IsChecked = false;
            hasLightingZonesCheckBox.IsChecked = false;
            hasFavoritesCheckBox.IsChecked = false;

            poolSpaTextBox.Text = "";
            heatCoolTempTextBox.Text = "";
            poolTempTextBox.Text = "";
            currentFavouriteTextBox.Text = "";
            heatersDataGrid.Items.Clear();
            solarDataGrid.Items.Clear();
            channelsDataGrid.Items.Clear();
            valvesDataGrid.Items.Clear();
            lightZoneDataGrid.Items.Clear();
            favouriteDataGrid.Items.Clear();
        }

        /// <summary>
        /// Joins the messages of the exception and each inner exception, one per line, outermost
        /// first; an AggregateException from .Result wrapping an HTTP error therefore lists the
        /// aggregate message, then the HTTP error, then any deeper cause.
        /// </summary>
        private string ExceptionString(Exception ex)
        {
            string fullMessage;
            fullMessage = ex.Message;
            while(ex.InnerException != null)
            {
                ex = ex.InnerException; //add to message
                fullMessage += Environment.NewLine + ex.Message;
            }
            return fullMessage;
        }

        private void ClearLog(object sender, RoutedEventArgs e)
        {
            logTextBox.Text = "";
        }

        /// <summary>
        /// Shows the color list that FillPoolConfig stored for the selected zone, or an error box
        /// when no zone is selected or the zone has no color support.
        /// </summary>
        private void ShowAvailableColors(object sender, RoutedEventArgs e)
        {
            if (lightZoneDataGrid.SelectedItems.Count > 0)
            {
                LightingZoneDataItem item = (LightingZoneDataItem)lightZoneDataGrid.Items[lightZoneDataGrid.SelectedIndex];
                if (item.ColorEnabled)
                {
                    MessageBox.Show("Available colors:" + Environment.NewLine + Environment.NewLine + item.AvailableColors,
                                    "Colors Available", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("Lighting zone is not color enabled", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                
            }
            else
            {
                MessageBox.Show("Lighting zone not selected", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Pretty-prints JSON in one pass: a line break after each comma and opening bracket, a
        /// line break before each closing bracket, and tab indentation tracking the nesting depth,
        /// with quoted text copied untouched. For {"a":1,"b":[2]} the output puts "a" and "b" one
        /// tab in, 2 two tabs in, and the closing ] and } on their own lines at depths 1 and 0.
        /// </summary>
        public static string FormatOutput(string jsonString)
        {
            StringBuilder sb = new StringBuilder();
            bool escaping = false;
            bool inQuotes = false;
            int indentation = 0;

            foreach (char ch in jsonString)
            {
                // The character after a backslash is copied as is, so an escaped quote inside a
                // string does not end the string.
                if (escaping)
                {
                    escaping = false;
                    sb.Append(ch);
                }
                else
                {
                    if (ch == '\\')
                    {
                        escaping = true;
                        sb.Append(ch);
                    }
                    else if (ch == '\"')
                    {
                        // Toggling on each unescaped quote keeps commas, colons and brackets
                        // inside strings from being treated as structure.
                        inQuotes = !inQuotes;
                        sb.Append(ch);
                    }
                    else if (!inQuotes)
                    {
                        if (ch == ',')
                        {
                            sb.Append(ch);
                            sb.Append("\r\n");
                            sb.Append('\t', indentation);
                        }
                        else if (ch == '[' || ch == '{')
                        {
                            sb.Append(ch);
                            sb.Append("\r\n");
                            // Pre-increment puts the contents one level deeper than the opening
                            // bracket.
                            sb.Append('\t', ++indentation);
                        }
                        else if (ch == ']' || ch == '}')
                        {
                            sb.Append("\r\n");
                            // Pre-decrement lines the closing bracket up with its opener's depth;
                            // a closer with no opener drives the count below zero, and Append then
                            // throws ArgumentOutOfRangeException.
                            sb.Append('\t', --indentation);
                            sb.Append(ch);
                        }
                        else if (ch == ':')
                        {
                            sb.Append(ch);
                            // A tab after each colon outside strings separates a key from its
                            // value, as in "a":<tab>1.
                            sb.Append('\t');
                        }
                        else
                            sb.Append(ch);
                    }
                    else
                        sb.Append(ch);
                }
            }

            return sb.ToString();
        }
    }
}

/*
 * Builds a printable tree of device parameters for one print function and hands it back through
 * the job's async result. Execute first waits for the feature and formatter managers to report
 * that they have been read. It then looks up the print definition by function ID and picks a
 * device picture. Offline, the picture is the device definition path; online, it depends on a
 * model read. For each group and item it reads the variable together with its unit and limit
 * variables, waiting on each read's handle before starting the next, and the read callback fills
 * display text, unit and range through SetValue and SetUnit. The read callbacks share
 * completedReads, printItemCount and the _Index counter, and Dispose unhooks the manager events
 * that the Read* methods attach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using uDPI.Common;
using uDPI.Core;
using uDPI.DataTypes;
using uDPI.Device;
using uDPI.Log;
using uDTM.Common;
using uDTM.Common.JobManager;
using uDTM.Common.DataContracts;
using uDTM.DataTypes;
using OperationMode = uDTM.DataTypes.OperationMode;
namespace DeviceSDD58Series.DTMBO.Jobs {
	/// <summary>
	/// Its only work runs in Execute; the IPC constructor passes just the job ID and manager to the
	/// base class and sets none of the fields below.
	/// </summary>
	internal class JobPrintParameters:Job {
		#region "Members"

		/// <summary>
		/// Its string form is the key for the print definition lookup and appears in the log
		/// messages.
		/// </summary>
		int _FuncCallID;
		/// <summary>
		/// Counter written into the Index of every unit EnumeratorEntry; it is raised after some
		/// unit resolutions and carries over across all items of one job.
		/// </summary>
		uint _Index;
		IServerDevice _Device;
		ILogger _Logger;
		/// <summary>
		/// Called once for each completed item read, with the progress percent worked out in
		/// Execute.
		/// </summary>
		ProgressCallback _ProgressCallBack;
		AbortCallback _AbortCallBack;
		ErrorCallback _ErrorCallback;

		/// <summary>
		/// Created by ReadFeatureManager and set by the features-read-complete handler to release
		/// that method's wait.
		/// </summary>
		AutoResetEvent _FeatureResetEvent;
		AutoResetEvent _FormatterResetEvent;
		/// <summary>
		/// The job's own mode type; it is mapped to the uDPI.Common mode for subscriptions and
		/// reads, and it decides how the device picture is chosen.
		/// </summary>
		OperationMode _OperationMode;
		#endregion


		#region "Constructor & Destructor"

		/// <summary>
		/// Only stores its arguments; nothing is read from the device until Execute runs.
		/// </summary>
		public JobPrintParameters(IJobManager jobManager, int funcCallId, IServerDevice serverDevice, OperationMode operationMode, ILogger logger,
			ProgressCallback progressCallback, AbortCallback abortCallback, ErrorCallback errorCallback)
			: base(jobManager) {

			_FuncCallID = funcCallId;
			_Device = serverDevice;
			_Logger = logger;
			_ProgressCallBack = progressCallback;
			_AbortCallBack = abortCallback;
			_ErrorCallback = errorCallback;
			_OperationMode = operationMode;
		}

		/// <summary>
		/// Constructor required for IPC.
		/// </summary>
		/// <param name="jobId"> Guid of the Job.</param>
		/// <param name="jobManager">List of all jobs</param>
		public JobPrintParameters(Guid jobId, IJobManager jobManager)
			: base(jobId, jobManager) {
		}
		#endregion


		#region "Event Handlers"

		/// <summary>
		/// The null check covers an event raised before ReadFormatterManager created the wait
		/// handle, or after Dispose cleared it.
		/// </summary>
		private void FormatterManager_OnAllFormattersReadComplete() {
			if (null != _FormatterResetEvent) {
				_FormatterResetEvent.Set();
			}
		}

		/// <summary>
		/// Same guard as the formatter handler, for the feature wait handle.
		/// </summary>
		private void FeatureManager_OnAllFeaturesReadComplete() {
			if (null != _FeatureResetEvent) {
				_FeatureResetEvent.Set();
			}
		}

		#endregion


		#region "Methods"

		/// <summary>
		/// On every early exit (no device, no or empty print definition, no print items) the result
		/// is completed with null before returning; otherwise it is completed once with the filled
		/// tree at the end.
		/// </summary>
		protected override void Execute() {

			var documentVariables = new DocumentVariables();

			if (null == _Device) {
				_Logger.Error("JobPrintParameters:GetDocumentation:Unable to load Device instance. Device is null.");
				(_AsyncResult as AsyncOperation<object>).Complete(null);
				return;
			}

			// Both calls block until their manager reports read-complete, and only then is the
			// print definition fetched, so the IsFeatureSetMatch and GetFormattedText calls below
			// run after both managers are loaded.
			ReadFeatureManager();
			ReadFormatterManager();

			// The function ID is passed as text, so ID 12 looks up the definition "12".
			PrintDefinition printDefinition = _Device.FDADeviceConfiguration.GetPrintDefinition(_FuncCallID.ToString());

			// A definition with no groups ends the job in the same way as a missing one.
			if(null == printDefinition || printDefinition.GetChildren().Count == 0) {
				_Logger.Error(string.Format("JobPrintParameters:GetDocumentation:Unable to find the print definition for function ID {0}", _FuncCallID.ToString()));
				(_AsyncResult as AsyncOperation<object>).Complete(null);
				return;
			}
			

			documentVariables.Name = _Device.ResourceProvider.GetString(printDefinition.Label);

			// Both counters are captured by the read callbacks below. printItemCount starts as the
			// total number of items and drops by one for each skipped item, so progress is
			// measured only against items that are actually read.
			int completedReads = 0;
			int printItemCount = 0;

			// Update Total items count
			var items = new List<PrintItemDefinition>();
			
			// This first pass only flattens the groups to count their items; the list itself is
			// not used after the count.
			foreach (PrintGroupDefinition grp in printDefinition.GetChildren()) {
				foreach (PrintItemDefinition printItem in grp.Children) {
					items.Add(printItem);
				}
			}
			printItemCount = items.Count;

			// Groups that exist but are all empty still end the job with a null result.
			if (printItemCount == 0) {
				_Logger.Error(string.Format("JobPrintParameters:GetDocumentation:No Print Items available in the Print {0}", _FuncCallID.ToString()));
				(_AsyncResult as AsyncOperation<object>).Complete(null);
				return;
			}
			documentVariables.ChildDocumentVariables = new List<DocumentVariables>();

			// Offline, the picture always comes from the device definition and no device read is
			// made.
			if (_OperationMode == OperationMode.Offline) {
				documentVariables.GraphicReference = new List<GraphicReference>() { new GraphicReference() { Path = _Device.DeviceDefinition.Path } };
			}
			else
			{
				// In online mode the model is read from the device, and waited on, to pick a
				// model-specific picture. When the read fails or the model is unknown, the device
				// definition picture is used instead.
				_Device.Read(new OperationContext() { OperationMode = uDPI.Common.OperationMode.Online }, new DpiList<ReadSpecifier>() {
					new ReadSpecifier("Model_data")}, (DpiList<ReadResult> readResults) => {

					if (null != readResults) {
						// Picks the result whose name is exactly Model_data; any other entries in
						// the response are ignored.
						var modelReadResult = readResults.Find((ReadResult I) => {
							return I.Name.Equals("Model_data");
						});

						if (modelReadResult != null && modelReadResult.GetValue() != null) {
							var modelValue = modelReadResult.GetValue();

							// The model value is compared as its exact string form, and any value
							// not listed takes the default device definition picture.
							switch (modelValue.ToString()) {
								case "SD-D58(GH)":
									documentVariables.GraphicReference = new List<GraphicReference>() { new GraphicReference() { Path = @"AppData/Resources/SD-D58_GH.png" } };
									break;

								case "SD-D58(NP)":
									documentVariables.GraphicReference = new List<GraphicReference>() { new GraphicReference() { Path = @"AppData/Resources/Device.png" } };
									break;

								case "SD-D58(SP)":
									documentVariables.GraphicReference = new List<GraphicReference>() { new GraphicReference() { Path = @"AppData/Resources/SD-D58_SP.png" } };
									break;

								default:
									documentVariables.GraphicReference = new List<GraphicReference>() { new GraphicReference() { Path = _Device.DeviceDefinition.Path } };
									break;
							}
						}
					}
					// Covers the cases where the switch never ran: no results, no Model_data
					// entry, or a null value.
					if (null == documentVariables.GraphicReference) {
						documentVariables.GraphicReference = new List<GraphicReference>() { new GraphicReference() { Path = _Device.DeviceDefinition.Path } };
					}
				}, null, null).AsyncWaitHandle.WaitOne();
			}

			

			
			// The second pass builds one child DocumentVariables per group, in definition order. A
			// group is added even when all of its items were skipped.
			foreach (PrintGroupDefinition printGroup in printDefinition.GetChildren()) {

				var childDocumentVariables = new DocumentVariables();

				childDocumentVariables.Name = _Device.ResourceProvider.GetString(printGroup.Label);
				childDocumentVariables.DocumentVariable = new List<DocumentVariable>();

				foreach (PrintItemDefinition printItem in printGroup.Children) {

					var documentVariable = new DocumentVariable();

					var variableDefinition = _Device.FDADeviceConfiguration.GetVariableDefinition(printItem.Name);

					// Items whose name has no variable definition are left out of the document and
					// out of the progress count.
					if (null == variableDefinition) {
						printItemCount--;
						continue;
					}

					// An item with an IncludeIf condition is printed only when the device feature
					// set matches it.
					if (!string.IsNullOrEmpty(variableDefinition.IncludeIf)) {
						if (!_Device.IsFeatureSetMatch(variableDefinition.IncludeIf)) {
							printItemCount--;
							continue;
						}
					}

					// The read list is the variable itself, then its unit variables, then its
					// lower and upper limits, with duplicate names removed.
					var itemsToRead = GetItemsToRead(variableDefinition);

					// The read is low priority and uses the job's mode. Waiting on the handle
					// before the loop moves on means items are requested one at a time, and each
					// item is added to its group from inside this callback.
					_Device.Read(new OperationContext() { Priority = Priorities.Low, OperationMode = _OperationMode == OperationMode.Offline ? uDPI.Common.OperationMode.Offline : uDPI.Common.OperationMode.Online }, itemsToRead, (DpiList<ReadResult> readResponse) => {

						completedReads++;
						// Progress is the share of completed reads against the remaining item
						// count. For example, with 8 items and 2 skipped, printItemCount is 6, and
						// the third completed read reports (3 / 6) * 100 = 50 percent.
						short percent = (short)(((float)completedReads / (float)printItemCount) * 100);
						_ProgressCallBack(new ProgressInfo(percent));

						// Takes the first result with a bad status, or null when the response
						// itself is null.
						var failedResult = null == readResponse ? null : readResponse.Find((ReadResult R) => {
							return R.IsStatusBad();
						});

						documentVariable.StatusFlag = failedResult == null ? StatusFlag.NotAvailable : StatusFlag.Normal;

						if (variableDefinition == null) {
							_Logger.Error("JobPrintParameters:BuildPrintReport:Unable to find the variableDefinition");
							return;
						}

						// Name and descriptor are the resource strings for the definition's label
						// and description keys.
						documentVariable.Name = _Device.ResourceProvider.GetString(variableDefinition.Label);
						documentVariable.Descriptor = _Device.ResourceProvider.GetString(variableDefinition.Description);

						if (readResponse == null) {
							_Logger.Error(@"JobPrintParameters:BuildPrintReport:Unable to load the ItemValueResultCollection");
							return;
						}

						// The status is reset to Normal here and is set to NotAvailable only when
						// the variable's own value is missing from the response.
						documentVariable.StatusFlag = StatusFlag.Normal;

						// The value is matched by exact name against the variable definition's
						// name.
						var valueResult = readResponse.Where(R => R.Name.Equals(variableDefinition.Name)).FirstOrDefault();
						if (valueResult == null || valueResult.GetValue() == null) {
							documentVariable.StatusFlag = StatusFlag.NotAvailable;
						}
						else
						{
							SetValue(valueResult.GetValue().ToString(), variableDefinition, ref documentVariable);
						}

						// The unit is resolved in this order: first a read result named like the
						// Unit; failing that, a special unit's label value from the response or a
						// fixed unit's label. _Index is raised only after the direct read and the
						// fixed-unit branches.
						var unitResult = readResponse.Where(R => R.Name.Equals(variableDefinition.Unit)).FirstOrDefault();
						if (unitResult != null && unitResult.GetValue() != null) {
							SetUnit(unitResult.GetValue().ToString(), variableDefinition, ref documentVariable);
							_Index++;
						}
						else if (!string.IsNullOrEmpty(variableDefinition.Unit)) {
							var unitVarDefn = _Device.FDADeviceConfiguration.GetVariableDefinition(variableDefinition.Unit);
							if (null != unitVarDefn && unitVarDefn is SpecialUnitVariableDefinition) {
								var specialUnitVarResult = readResponse.Where(R => R.Name.Equals(unitVarDefn.SpecialUnit)).FirstOrDefault();
								if (specialUnitVarResult != null && specialUnitVarResult.GetValue() != null) {
									SetUnit(specialUnitVarResult.GetValue().ToString(), variableDefinition, ref documentVariable);
								}
							}
							else if (unitVarDefn is FixedUnitVariableDefinition) {
								SetUnit(unitVarDefn.Label, variableDefinition, ref documentVariable);
								_Index++;
							}
						}

						// A range is added only when both limit names are set. A limit whose value
						// is missing leaves that bound's Number unset, but the range is still
						// added.
						if (!string.IsNullOrEmpty(variableDefinition.LowerLimit) && !string.IsNullOrEmpty(variableDefinition.UpperLimit)) {
							var lowerRange = new RangeType();
							var upperRange = new RangeType();
							lowerRange.NumberData = new NumberData();
							upperRange.NumberData = new NumberData();

							var lowerLimitResult = readResponse.Where(R => R.Name.Equals(variableDefinition.LowerLimit)).FirstOrDefault();
							var upperLimitResult = readResponse.Where(R => R.Name.Equals(variableDefinition.UpperLimit)).FirstOrDefault();

							if (lowerLimitResult != null && lowerLimitResult.GetValue() != null) {
								lowerRange.NumberData.Number = lowerLimitResult.GetValue().ToString();
							}

							if (upperLimitResult != null && upperLimitResult.GetValue() != null) {
								upperRange.NumberData.Number = upperLimitResult.GetValue().ToString();
							}

							documentVariable.Ranges = new Ranges();
							var range = new Range() { LowerRange = lowerRange, UpperRange = upperRange };
							documentVariable.Ranges.Range = new List<Range>();
							documentVariable.Ranges.Range.Add(range);
						}

						// The item is appended inside the callback, so an item whose callback
						// returns early on a null response never appears in the group.
						childDocumentVariables.DocumentVariable.Add(documentVariable);

					},(IAsyncResult resultCallback) => {

					}, null
					).AsyncWaitHandle.WaitOne();
				}
				documentVariables.ChildDocumentVariables.Add(childDocumentVariables);
			}
			(_AsyncResult as AsyncOperation<object>).Complete(documentVariables);
		}

		/// <summary>
		/// Attaches the handler before calling SubscribeAll and then waits on the event with no
		/// timeout. Because an AutoResetEvent stays set until a wait consumes it, a completion
		/// raised during SubscribeAll still releases the wait. When there is no formatter manager
		/// it returns at once.
		/// </summary>
		private void ReadFormatterManager() {
			//Read FormatterManager Information if available
			if (null != _Device.FormatterManager) {
				_FormatterResetEvent = new AutoResetEvent(false);
				_Device.FormatterManager.FormattersReadComplete += new uDPI.Delegates.FormattersReadCompleteDelegate(FormatterManager_OnAllFormattersReadComplete);
				var operationMode = _OperationMode == OperationMode.Online?uDPI.Common.OperationMode.Online: uDPI.Common.OperationMode.Offline;
				_Device.FormatterManager.SubscribeAll(operationMode);

				//Wait till FormatterManager is initialized
				_FormatterResetEvent.WaitOne();
			}
		}

		/// <summary>
		/// Same pattern as ReadFormatterManager, for the feature manager: attach the handler, start
		/// SubscribeAll in the mapped mode, then wait with no timeout.
		/// </summary>
		private void ReadFeatureManager() {
			//Read FeatureManager Information if available
			if (null != _Device.FeatureManager) {
				_FeatureResetEvent = new AutoResetEvent(false);
				_Device.FeatureManager.FeaturesReadComplete += new uDPI.Delegates.FeaturesReadCompleteDelegate(FeatureManager_OnAllFeaturesReadComplete);
				var operationMode = _OperationMode == OperationMode.Online ? uDPI.Common.OperationMode.Online : uDPI.Common.OperationMode.Offline;
				_Device.FeatureManager.SubscribeAll(operationMode);

				//Wait till FeatureManager is initialized
				_FeatureResetEvent.WaitOne();

			}
		}

		/// <summary>
		/// Returns the first child whose IncludeIf is empty or matches the feature set and whose
		/// Value string equals value.ToString(). For example, the value 3 matches an item with
		/// Value "3" but not one with "03". It returns null when nothing matches.
		/// </summary>
		private EnumItemDefinition GetMatchingEnumItemValue(object value, EnumerationDefinition enumDefinition) {
			if (null == value) {
				_Logger.Error("JobPrintParameters :: GetMatchingEnumItemValue : Failed to get item, value is null");
				return null;
			}

			if (null == _Device) {
				_Logger.Error("JobPrintParameters :: GetMatchingEnumItemValue : Failed to get item, Device pointer is null");
				return null;
			}

			foreach (EnumItemDefinition eItemDefn in enumDefinition.Children) {
				if (string.IsNullOrEmpty(eItemDefn.IncludeIf) || _Device.IsFeatureSetMatch(eItemDefn.IncludeIf)) {
					if (eItemDefn.Value == value.ToString()) {
						return eItemDefn;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// For a ConditionalEnumVariableDefinition the enumGroup argument is not consulted: every
		/// group of the enumeration named by the variable's Enum is searched instead. For any other
		/// variable, only the children of enumGroup are searched, using the same IncludeIf and
		/// string-equality test as GetMatchingEnumItemValue.
		/// </summary>
		private EnumItemDefinition GetMatchingCondtnEnumItemValue(Object value, EnumGroupDefinition enumGroup, VariableDefinition variableDefinition) {
			if (null == value) {
				_Logger.Error("JobPrintParametersManager :: GetMatchingCondtnEnumItemValue : Failed to get item, value is null");
				return null;
			}

			if (null == _Device) {
				_Logger.Error("JobPrintParametersManager :: GetMatchingCondtnEnumItemValue : Failed to get item, Device pointer is null");
				return null;
			}
			if (variableDefinition is ConditionalEnumVariableDefinition) {

				var cEnumDefn = _Device.FDADeviceConfiguration.GetEnumeration(variableDefinition.Enum) as ConditionalEnumerationDefinition;
				if (cEnumDefn != null) {
					foreach (EnumGroupDefinition enumGrpDef in cEnumDefn.Children) {
						foreach (EnumItemDefinition eItemDefn in enumGrpDef.Children) {
							if (string.IsNullOrEmpty(eItemDefn.IncludeIf) || _Device.IsFeatureSetMatch(eItemDefn.IncludeIf)) {
								if (eItemDefn.Value == value.ToString()) {
									return eItemDefn;
								}
							}
						}
					}
				}
			}
			else {
				foreach (EnumGroupDefinition enumGrpDef in enumGroup.Children) {
					foreach (EnumItemDefinition eItemDefn in enumGrpDef.Children) {
						if (string.IsNullOrEmpty(eItemDefn.IncludeIf) || _Device.IsFeatureSetMatch(eItemDefn.IncludeIf)) {
							if (eItemDefn.Value == value.ToString()) {
								return eItemDefn;
							}
						}
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Sets only Display. Enum variables show the resource label of the matching item,
		/// conditional enums are searched group by group, and other variables use their formatter
		/// when one is defined. The Date step at the end can then overwrite what was set here. An
		/// empty value or a null definition leaves Display unset.
		/// </summary>
		private void SetValue(string value, VariableDefinition variableDefinition, ref DocumentVariable documentVariable)
		{
			if (string.IsNullOrEmpty(value) || variableDefinition == null)
				return;

			// Without a configuration, the raw value is shown as it is.
			if (_Device == null || _Device.FDADeviceConfiguration == null) {
				_Logger.Error("JobPrintParameters :: SetValue : Failed to set value, _Device pointer is null");
				// Show the DD value since the host configuration is not available
				documentVariable.Display = value;
				return;
			}

			if (variableDefinition is EnumVariableDefinition) {

				EnumerationDefinition enumDefn = _Device.FDADeviceConfiguration.GetEnumeration(variableDefinition.Enum);

				if (null != enumDefn) {
					var eItemDef = GetMatchingEnumItemValue(value, enumDefn);
					if (null != eItemDef) {
						documentVariable.Display = _Device.ResourceProvider.GetString(eItemDef.Label);
					}
				}
			}
			else if (variableDefinition is ConditionalEnumVariableDefinition) {

				var cEnumDefn = _Device.FDADeviceConfiguration.GetEnumeration(variableDefinition.Enum) as ConditionalEnumerationDefinition;
				if (null != cEnumDefn) {
					// Each group iteration calls the conditional matcher, which searches the whole
					// enumeration for this variable type, so every match writes the same label and
					// the last one is what remains.
					foreach (EnumGroupDefinition enumGrpDef in cEnumDefn.Children) {
						if (null != enumGrpDef) {
							var eItemDef = GetMatchingCondtnEnumItemValue(value, enumGrpDef, variableDefinition);
							if (null != eItemDef) {
								documentVariable.Display = _Device.ResourceProvider.GetString(eItemDef.Label);
							}
						}
					}

				}
			}
			else {
				if (null != variableDefinition.Formatter) {
					documentVariable.Display = _Device.GetFormattedText(variableDefinition.Formatter, value, variableDefinition.DisplayFormat);
				}
			}

			// For Date variables, a value that DateTime.TryParse accepts replaces the Display set
			// above with its short date string in the current culture's format. A value it rejects
			// keeps the earlier Display.
			if (variableDefinition.DataType == "Date") {

				if (value == null || string.IsNullOrEmpty(value)) {
					documentVariable = null;
				}

				DateTime result = DateTime.MinValue;
				if (DateTime.TryParse(value, out result)) {
					documentVariable.Display = result.ToShortDateString();
				}

			}
		}

		/// <summary>
		/// Always builds an empty Unit chain down to EnumeratorEntry before resolving, so a later
		/// return (such as an unparsable code) leaves a Unit with a blank entry. Fixed units take
		/// their label whatever the value is, PV units map the parsed code through the unit
		/// variable, and other units map it through the variable itself.
		/// </summary>
		protected void SetUnit(string value, VariableDefinition variableDefinition, ref DocumentVariable documentVariable)
		{
			if (null == variableDefinition)
				return;

			if(string.IsNullOrEmpty(variableDefinition.Unit))
                return;

            documentVariable.Unit = new Unit();
            documentVariable.Unit.EnumeratorVariable = new EnumeratorVariable();
            documentVariable.Unit.EnumeratorVariable.Variable = new FdtVariable();
            documentVariable.Unit.EnumeratorVariable.Variable.EnumeratorEntry = new EnumeratorEntry();

            var unitVarDefn = _Device.FDADeviceConfiguration.GetVariableDefinition(variableDefinition.Unit);
            if (null != unitVarDefn)
            {
                if (unitVarDefn is FixedUnitVariableDefinition)
                {
                    documentVariable.Unit.EnumeratorVariable.Variable.EnumeratorEntry = new EnumeratorEntry() { Name = _Device.ResourceProvider.GetString(unitVarDefn.Label), Index = _Index };
                }
                else if (unitVarDefn is PVUnitVariableDefinition)
                {
                    // The value must parse as an integer code; for example, "abc" fails and the
                    // entry stays blank.
                    int numUnitCode = 0;
                    if (!int.TryParse(value, out numUnitCode))
                    {
                        return;
                    }
                    var unit = GetUnitText(unitVarDefn.Name, numUnitCode);
                    documentVariable.Unit.EnumeratorVariable.Variable.EnumeratorEntry = new EnumeratorEntry() { Name = _Device.ResourceProvider.GetString(unit), Index = _Index };
                }
                else
                {
                    int numUnitCode = 0;
                    if (!int.TryParse(value, out numUnitCode))
                    {
                        return;
                    }
                    else
                    {
                        // Codes 255 and 253 skip the unit text lookup. Without a SpecialUnit they
                        // show "Special"; otherwise the value string itself is used as the
                        // resource key.
                        if ((numUnitCode == 255) || (numUnitCode == 253))
                        {
                            if (string.IsNullOrEmpty(unitVarDefn.SpecialUnit))
                            {
                                documentVariable.Unit.EnumeratorVariable.Variable.EnumeratorEntry = new EnumeratorEntry() { Name = "Special", Index = _Index };
                            }
                            else
                            {
                                //Get Defined label of special unit
                                documentVariable.Unit.EnumeratorVariable.Variable.EnumeratorEntry = new EnumeratorEntry() { Name = _Device.ResourceProvider.GetString(value), Index = _Index };
                            }
                        }
                        else
                        {
                            // Any other code is looked up through the printed variable's name, and
                            // GetUnitText follows that variable's Unit to the code table.
                            var unit = GetUnitText(variableDefinition.Name, numUnitCode);
                            documentVariable.Unit.EnumeratorVariable.Variable.EnumeratorEntry = new EnumeratorEntry() { Name = _Device.ResourceProvider.GetString(unit), Index = _Index };
                        }
                    }
                }
            }
		}
		/// <summary>
		/// Builds the read list by name, with no duplicates, in this order: the variable, its unit
		/// variables, its lower limit, then its upper limit. For example, when LowerLimit and
		/// UpperLimit name the same variable, it is read only once.
		/// </summary>
		private DpiList<ReadSpecifier> GetItemsToRead(VariableDefinition variableDefinition) {

			var itemList = new DpiList<ReadSpecifier>();
			var varItem = new ReadSpecifier(variableDefinition.Name);
			if (varItem != null && itemList.Find((ReadSpecifier I) => { return I.Name.Equals(varItem.Name); }) == null) {
				itemList.Add(varItem);
			}

			var unitVarList = GetUnitVariable(variableDefinition);
			if (unitVarList != null) {
				foreach (var item in unitVarList) {
					if (item != null && itemList.Find((ReadSpecifier I) => { return I.Name.Equals(item.Name); }) == null) {
						itemList.Add(item);
					}
				}
			}

			var lowerLimitItem = GetLowerLimitVariable(variableDefinition);
			if (lowerLimitItem != null && itemList.Find((ReadSpecifier I) => { return I.Name.Equals(lowerLimitItem.Name); }) == null) {
				itemList.Add(lowerLimitItem);
			}

			var upperLimitItem = GetUpperLimitVariable(variableDefinition);
			if (upperLimitItem != null && itemList.Find((ReadSpecifier I) => { return I.Name.Equals(upperLimitItem.Name); }) == null) {
				itemList.Add(upperLimitItem);
			}

			return itemList;
		}

		/// <summary>
		/// Returns the variables needed to resolve a unit. Fixed units need none. Special units
		/// need the unit code and the special-unit label. PV units need every child of each record
		/// group. Any other unit needs its unit variable. The list is empty when no unit is
		/// defined or the unit is not found.
		/// </summary>
		private DpiList<ReadSpecifier> GetUnitVariable(VariableDefinition variableDefinition) {
			var unitReadSpecifiers = new DpiList<ReadSpecifier>();
			// Only a null Unit returns early; an empty Unit string still goes on to the definition
			// lookup.
			if (null == variableDefinition || variableDefinition.Unit == null) {
				return unitReadSpecifiers;
			}

			var unitVarDefn = _Device.FDADeviceConfiguration.GetVariableDefinition(variableDefinition.Unit);
			if (null != unitVarDefn && !(unitVarDefn is FixedUnitVariableDefinition)) {
				if (unitVarDefn is SpecialUnitVariableDefinition) {
					unitReadSpecifiers.Add(new ReadSpecifier( unitVarDefn.Name));
					unitReadSpecifiers.Add(new ReadSpecifier(unitVarDefn.SpecialUnit));
				}
				else if (unitVarDefn is PVUnitVariableDefinition) {
                   
                    // For a PV unit, the children of every group child are read, and null groups
                    // and children are skipped.
                    foreach (GroupDefinition recordItem in unitVarDefn.Children) {
						if (null != recordItem) {
							recordItem.Children.ToList().ForEach((child)=> {
								if(null != child) {
									unitReadSpecifiers.Add(new ReadSpecifier(child.Name));
								}
							});
						}
					}

				}
				else {
					unitReadSpecifiers.Add(new ReadSpecifier(unitVarDefn.Name));
				}
			}
			return unitReadSpecifiers;
		}

		/// <summary>
		/// Returns null when there is no definition or no LowerLimit name, logging at Info level
		/// rather than as an error.
		/// </summary>
		private ReadSpecifier GetLowerLimitVariable(VariableDefinition variableDefinition) {
			ReadSpecifier lowerLimitSpecifier = null;

			if (variableDefinition == null || string.IsNullOrEmpty(variableDefinition.LowerLimit)) {
				_Logger.Info("JobPrintParameters :: GetLowerLimitVariable : Failed to get LowerLimit variable, VariableDefinition is null");
				return lowerLimitSpecifier;
			}

			lowerLimitSpecifier = new ReadSpecifier(variableDefinition.LowerLimit);


			return lowerLimitSpecifier;
		}


		/// <summary>
		/// Mirrors GetLowerLimitVariable for the UpperLimit name.
		/// </summary>
		private ReadSpecifier GetUpperLimitVariable(VariableDefinition variableDefinition) {
			ReadSpecifier upperLimitSpecifier = null;

			if (variableDefinition == null || string.IsNullOrEmpty(variableDefinition.UpperLimit)) {
				_Logger.Info("JobPrintParameters :: GetUpperLimitVariable : Failed to get unit variable, VariableDefinition is null");
				return upperLimitSpecifier;
			}

			upperLimitSpecifier = new ReadSpecifier(variableDefinition.UpperLimit);

			return upperLimitSpecifier;
		}

		/// <summary>
		/// Resolves in two steps: name to variable definition, then that definition's Unit to the
		/// unit variable. It returns a label key, not display text, and callers pass the key
		/// through ResourceProvider. Any failed step returns an empty string.
		/// </summary>
		private string GetUnitText(string name, int unitCode) {

			string unitText = string.Empty;
			if (string.IsNullOrEmpty(name)) {
				_Logger.Error("FDADeviceConfiguration :: GetUnitText : Failed to get unit Text, Item name is empty");
				return unitText;
			}

			if ((_Device == null) || ((_Device.FDADeviceConfiguration == null))) {
				return unitText;
			}

			var unitDefn = _Device.FDADeviceConfiguration.GetVariableDefinition(name);

			if (unitDefn == null || string.IsNullOrEmpty(unitDefn.Unit)) {
				_Logger.Error(string.Format("FDADeviceConfiguration :: GetUnitDefinitionForItem : Failed to get Unit Defintion for {0}, DataItemDefinition is null", name));
				return unitText;
			}

			var unitVarDefn = _Device.FDADeviceConfiguration.GetVariableDefinition(unitDefn.Unit);

			if (unitVarDefn == null)
				return unitText;

			// The fixed case is detected by its TypeOf string, and it returns the unit's Value
			// without looking at unitCode.
			if (unitVarDefn.TypeOf == "FixedUnitVariable") {
				unitText = unitVarDefn.Value;
			}
			else {
				// Only enum-based unit variables can map a code; any other type returns an empty
				// string.
				EnumVariableDefinition enumUnitVarDefn = unitVarDefn as EnumVariableDefinition;
				if (enumUnitVarDefn == null || string.IsNullOrEmpty(enumUnitVarDefn.Enum))
					return unitText;

				EnumerationDefinition enumDefn = _Device.FDADeviceConfiguration.GetEnumeration(enumUnitVarDefn.Enum);

				if (null != enumDefn) {
					foreach (EnumItemDefinition eItemDefn in enumDefn.Children) {
						var currUnitCode = 0;
						// A Value that does not parse leaves currUnitCode at 0, so a request for
						// code 0 can match the first item with a non-numeric Value. The first
						// match wins.
						int.TryParse(eItemDefn.Value, out currUnitCode);
						if (currUnitCode == unitCode) {
							unitText = eItemDefn.Label;
							break;
						}

					}
				}
			}
			return unitText;
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing">True when called from Dispose(), false from a finalizer</param>
		protected override void Dispose(bool disposing) {
			// Unhooks from the managers, closes the wait events and drops the callbacks and logger
			// only on an explicit dispose.
			if (disposing) {
				// Closing the wait events and setting them to null makes any later completion
				// event fall through the handlers' null checks.
				if (null != _FormatterResetEvent) {
					_FormatterResetEvent.Close();
					_FormatterResetEvent = null;
				}

				if (null != _FeatureResetEvent) {
					_FeatureResetEvent.Close();
					_FeatureResetEvent = null;
				}

				// Removing the handlers drops the managers' event references to this job; a
				// manager that is null by now is skipped.
				if (null != _Device && null != _Device.FormatterManager) {
					_Device.FormatterManager.FormattersReadComplete -= FormatterManager_OnAllFormattersReadComplete;
				}

				if (null != _Device && null != _Device.FeatureManager) {
					_Device.FeatureManager.FeaturesReadComplete -= FeatureManager_OnAllFeaturesReadComplete;
				}

				_ProgressCallBack = null;

				_ErrorCallback = null;
				_Logger = null;
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}

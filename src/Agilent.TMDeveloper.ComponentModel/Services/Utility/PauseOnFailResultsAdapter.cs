/*
 * Builds the failure text for the pause-on-fail dialog from the results tree, and marks which
 * published results are stored. GetDescription gets the ResultsManager for the requestor, moves
 * its current field to the given location, clears two shared builders and adds one or more labels
 * for the kind of failure. FormatParentField and FormatResultField then recurse through the
 * fields, sending each into the conditions or results builder according to its PropertyState,
 * while FormatTableField writes tables as comma-separated rows. The returned text is the
 * conditions followed by the results. ResultsPublished sets StoreItems only for fields whose
 * Outcome exists and is not "Pass".
 */
namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    using System;
    using System.Text;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom;
    using Agilent.TMFramework;
    using Agilent.TMFramework.ComponentModel;
    using Agilent.TMFramework.ComponentModel.Design;
    using Agilent.TMFramework.ComponentModel.Utility;

    using Agilent.TMDeveloper.ComponentModel.Serialization;
    using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

    [ClassDesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public class PauseOnFailResultsAdapter : ResultsAdapter, IPauseOnFailResultsAdapter
    {
        /// <summary>
        /// Holds the last text returned. Every return path of GetDescription overwrites it, so the
        /// initial text is never returned.
        /// </summary>
        private string m_description = "Description Could not be found";
        /// <summary>
        /// Shared by all the formatting methods and cleared at the start of each GetDescription, so
        /// one instance builds one description at a time.
        /// </summary>
        private readonly StringBuilder conditionsString = new StringBuilder();
        private readonly StringBuilder resultsString = new StringBuilder();

        /// <summary>
        /// Formats the table field.
        /// </summary>
        /// <param name="tableField">The table field.</param>
        /// <param name="dataString">The data string.</param>
        internal void FormatTableField(ResultField tableField, StringBuilder dataString)
        {
            // Counts rows, so only the first row writes the header of column names.
            int i = 0;
            dataString.Append(Environment.NewLine);
            dataString.Append("The value of Table " + tableField.TableName + Environment.NewLine);
            // Each child of the table is a row and each row's children are columns, and a column
            // that has children is flattened into them. For example, a row with A and B(B1,B2)
            // writes the header "A,B1,B2," and then its values in the same order, with the
            // trailing comma kept.
            foreach (ResultField field1 in tableField)
            {
                if (i == 0)
                {
                    foreach (ResultField field2 in (field1))
                    {
                        if (field2.HasChildren)
                        {
                            foreach (ResultField field3 in field2)
                            {
                                dataString.Append(field3.Name + ",");
                            }

                            continue;
                        }

                        dataString.Append(field2.Name + ",");
                    }
                }

                // The line break before each row's values puts the header and every row on lines
                // of their own.
                dataString.Append(Environment.NewLine);
                foreach (ResultField field2 in (field1))
                {
                    if (field2.HasChildren)
                    {
                        foreach (ResultField field3 in field2)
                        {
                            dataString.Append(field3.FormattedValue + ",");
                        }

                        continue;
                    }

                    dataString.Append(field2.FormattedValue + ",");
                }

                i++;
            }

            dataString.Append(Environment.NewLine);
        }

        /// <summary>
        /// Formats the parent field.
        /// </summary>
        /// <param name="parentField">The parent field.</param>
        /// <param name="newHierarchy">if set to <c>true</c> [new hierarchy].</param>
        internal void FormatParentField(ResultField parentField, bool newHierarchy)
        {
            // The parent's own PropertyState picks the builder for its heading and table. Recursed
            // children choose their builder by their own state, so a child of a conditions parent
            // can still end up among the results.
            if (parentField.PropertyState == PropertyState.Conditions)
            {
                // GetDescription passes false, so the top field gets no heading of its own. Nested
                // parents reached through FormatResultField get one.
                if (newHierarchy)
                {
                    conditionsString.Append(Environment.NewLine + "\t" + parentField.Name + "\t" + "Conditions = ");
                }

                if (parentField.HasTable == true)
                {
                    this.FormatTableField(parentField, conditionsString);
                }
                else
                {
                    foreach (ResultField childField in parentField)
                    {
                        this.FormatResultField(childField);
                    }
                }
            }
            else
            {
                if (newHierarchy)
                {
                    resultsString.Append(Environment.NewLine + "\t" + parentField.Name + "\t" + "Results = ");
                }

                if (parentField.HasTable == true)
                {
                    this.FormatTableField(parentField, resultsString);
                }
                else
                {
                    foreach (ResultField childField in parentField)
                    {
                        this.FormatResultField(childField);
                    }
                }
            }
        }

        /// <summary>
        /// Formats the result field.
        /// </summary>
        /// <param name="resultField">The result field.</param>
        public void FormatResultField(ResultField resultField)
        {
            // A field with children is handed to FormatParentField with a heading, and its own
            // value is not written.
            if (resultField.HasChildren)
            {
                this.FormatParentField(resultField, true);
                return;
            }

            if (resultField.PropertyState == PropertyState.Conditions)
            {
                // A leaf is written as a tab-indented "name = value" line. For example, Voltage
                // with the formatted value 3.3 adds a new line reading "Voltage = 3.3".
                conditionsString.Append(Environment.NewLine + "\t" + resultField.Name + " = ");
                if (resultField.HasTable == true)
                {
                    this.FormatTableField(resultField, conditionsString);
                }
                else
                {
                    conditionsString.Append(resultField.FormattedValue);
                }
            }
            else
            {
                resultsString.Append(Environment.NewLine + "\t" + resultField.Name + " = ");
                if (resultField.HasTable == true)
                {
                    this.FormatTableField(resultField, resultsString);
                }
                else
                {
                    resultsString.Append(resultField.FormattedValue);
                }
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="requestor">The requestor.</param>
        /// <param name="locationSpecifier">The location specifier.</param>
        /// <returns></returns>
        public string GetDescription(object requestor, object locationSpecifier)
        {
            // The results service is looked up by requestor through the default service provider.
            ResultsManager resultsManager = GetResultsService(requestor);

            try
            {
                resultsManager.SetCurrentField(locationSpecifier, true);
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo3, new TmTraceEntry(locationSpecifier, TmTraceSwitch.SystemSwitch, TmTraceLevel.Info3, exception, "PauseOnFail Dialog Adapter - Get descritpion error"));
                m_description = string.Format(Properties.Resources.Culture, Properties.Resources.PauseOnFailGetDescriptionError, locationSpecifier, exception.Message);
                return m_description;
            }

            // The builders keep their content between calls, so they are cleared before a new
            // description is built.
            this.conditionsString.Remove(0, this.conditionsString.Length);
            this.resultsString.Remove(0, this.resultsString.Length);

            // These checks are independent, so a field that matches several kinds gets several
            // labels in this order.
            if (resultsManager.CurrentField.IsTestPoint || resultsManager.CurrentField.IsTestPointCollection)
            {
                this.conditionsString.Append("Test Point Failure :");
            }

            if (resultsManager.CurrentField.IsTest)
            {
                this.conditionsString.Append("Test Failure :");
            }

            if (resultsManager.CurrentField.IsSequence)
            {
                this.conditionsString.Append("Sequence Failure :");
            }

            if (resultsManager.CurrentField.IsKind("SequenceItem"))
            {
                this.conditionsString.Append("Sequence Item Failure :");
            }

            if (resultsManager.CurrentField.IsKind("TestPlan"))
            {
                this.conditionsString.Append("Test Plan Failure :");
            }

            // For a test point collection only its last child is formatted; any other field is
            // formatted itself.
            if (resultsManager.CurrentField.IsTestPointCollection)
            {
                this.FormatParentField(resultsManager.CurrentField.LastChild, false);
                m_description = this.conditionsString.ToString() + this.resultsString.ToString();
                return m_description;
            }

            this.FormatParentField(resultsManager.CurrentField, false);
            m_description = this.conditionsString.ToString() + this.resultsString.ToString();
            return m_description;
        }

        /// <summary>
        /// When overridden in a derived class, indicates whether or not the current results field has been newly published an needs to be
        /// serialized at the current level or children of this collection.
        /// </summary>
        /// <param name="resultsManager">Results manager adapter is attached to.</param>
        /// <param name="resultsFieldPath">The results field path.</param>
        /// <param name="resultsField">Result field that has just been published.</param>
        public override void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsField)
        {
            // Reset on every call so that StoreItems reflects only the field just published. A
            // value of "Fail" or a null value, which Convert.ToString turns into an empty string,
            // sets it, while a missing Outcome leaves it false.
            this.StoreItems = false;
            if (resultsField["Outcome"] != null
                && Convert.ToString(resultsField["Outcome"].Value) != "Pass")
            {
                this.StoreItems = true;
            }
        }

        private ResultsManager GetResultsService(object requestor)
        {
            return TmDefaultServiceProvider.GetService<ResultsManager>(requestor);
        }
    }
}

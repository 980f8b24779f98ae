/*
 * Sends form fields and conditional instructions to the client dialog that edits them, and
 * collects the edited result. Fields and instructions are flattened into nested anonymous objects
 * for JSON. Conditions and instructions refer to their form field only by hash code, which matches
 * FormFieldInfo.HashCode because both come from GetHashCode on the field object. Enums are sent as
 * names through ToString, and values go through two helpers that turn dates into short date
 * strings. On confirmation, the reply's deleted names and raw instruction dictionaries are exposed
 * as received, for the caller to apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using App.Proofing;

namespace ClientDialogs
{
    internal class ManageConditionalInstructionsDialog2 : ClientDialog
    {
        private readonly IEnumerable<ConditionalInstruction> conditionalInstructions;

        private readonly IEnumerable<FormFieldInfo> formFields;

        private string[] deletedNames;

        private Dictionary<string, object>[] instructions;

        public string[] DeletedNames
        {
            get
            {
                return deletedNames;
            }
            private set
            {
                deletedNames = value;
            }
        }

        public Dictionary<string, object>[] Instructions
        {
            get
            {
                return instructions;
            }
            private set
            {
                instructions = value;
            }
        }

        public ManageConditionalInstructionsDialog2(CommandSender commandSender, IEnumerable<ConditionalInstruction> instructions, IEnumerable<FormFieldInfo> formFields)
            : base(commandSender, HTMLDialogType.ManageConditionalInstructionsDialog)
        {
            conditionalInstructions = instructions;
            this.formFields = formFields;
        }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                base.DialogResult = (bool)data["dialogResult"];
                if (DialogResult)
                {
                    // Each cast runs inside ToArray, so a non-string name or a non-dictionary
                    // instruction throws and is swallowed. DeletedNames may then be set while
                    // Instructions keeps its previous value. The instruction dictionaries keep
                    // whatever keys the client sends.
                    this.DeletedNames = ((object[])data["deleted"]).Cast<string>().ToArray();
                    this.Instructions = ((object[])data["instructions"]).Cast<Dictionary<string, object>>().ToArray();
                }
            }
            catch
            {
            }
        }

        protected override void InvokeClientDialog()
        {
            var data = new
            {
                formFields = from fld in formFields
                             select new
                             {
                                 // items is null for non-selection fields and is then written as
                                 // JSON null.
                                 text = fld.Name,
                                 hash = fld.HashCode,
                                 type = fld.FieldType.ToString(),
                                 items = fld.Items
                             },
                instructions = from ci in conditionalInstructions
                               select new
                               {
                                   // text and name both carry ci.Name.
                                   text = ci.Name,
                                   name = ci.Name,
                                   conditions = from cond in ci.Conditions
                                                select new
                                                {
                                                    // Carries the same value as FormFieldInfo.HashCode
                                                    // in formFields when the condition refers to the
                                                    // same field object, which is how the two lists are
                                                    // linked.
                                                    fieldHashCode = cond.FormField.GetHashCode(),
                                                    logicalOperator = cond.LogicalConnective.ToString(),
                                                    comparisonOperator = cond.ComparisonOperator.ToString(),
                                                    comparisonOperatorInternalName = cond.ComparisonOperator.ToInternalName(cond.ComparisonValueType),
                                                    comparisonValue = getConditionValue(cond.ComparisonValue),
                                                    comparisonValueType = cond.ComparisonValueType.ToString()
                                                },
                                   instructions = from instr in ci.Instructions
                                                  select new
                                                  {
                                                      fieldHashCode = instr.FormField.GetHashCode(),
                                                      instructionType = instr.InstructionType.ToString(),
                                                      isInitialInstruction = instr.IsInitialInstruction,
                                                      isElseInstructionEnabled = instr.IsElseInstructionEnabled,
                                                      isFormFieldChangeInstruction = instr.IsFormFieldChangeInstruction,
                                                      instructionValue = getInstructionValue(instr.InstructionValue),
                                                      elseInstructionValue = getInstructionValue(instr.ElseInstructionValue)
                                                  }
                               }
            };
            InvokeClientDialog(data);
        }

        /// <summary>
        /// A string[] passes through as an array, and a DateTime becomes a short date string in the
        /// current culture. Null stays null, and anything else becomes its ToString text; for
        /// example, the number 5 becomes "5".
        /// </summary>
        private static object getInstructionValue(object instructionValue)
        {
            return instructionValue switch
            {
                string[] value => value, 
                DateTime value => value.ToShortDateString(), 
                _ => instructionValue?.ToString(), 
            };
        }

        /// <summary>
        /// Works like getInstructionValue without the array case, so every non-DateTime value,
        /// arrays included, is sent as its ToString text.
        /// </summary>
        private static object getConditionValue(object conditionValue)
        {
            object result;
            if (conditionValue is DateTime dateTime)
            {
                result = dateTime.ToShortDateString();
            }
            else
            {
                object obj = conditionValue;
                result = ((obj != null) ? obj.ToString() : null);
            }
            return result;
        }
    }
}

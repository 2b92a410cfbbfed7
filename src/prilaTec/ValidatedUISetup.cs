using System;
using System.Linq;
using UnityEngine;

namespace prilaTec
{
    [Serializable]
    public abstract class ValidatedUISetup: IValidate
    {
        /// <summary>
        /// Stays empty until Validate is first read.
        /// </summary>
        private string _validationStatus = "";

        /// <summary>
        /// Shorthand message for displaying that a reference is missing from the Editor Inspector.
        /// </summary>
        protected string MissRefEnv => $" is not set in {GetType().Name}";

        protected abstract bool AllRefrencesWorkingTest { get; }

        /// <summary>
        /// Checks all references and updates the validation status message.
        /// </summary>
        public bool Validate
        {
            get
            {
                // Reading Validate rewrites the status message, for example "TopBarDials is
                // missing UI reference(s)."
                bool validated = AllRefrencesWorkingTest;
                _validationStatus = string.Format(validated ? "All references are set in {0}." : "{0} is missing UI reference(s).", GetType().Name);
                return validated;
            }
        }


        public string ValidationStatusMessage => _validationStatus;
    }
}

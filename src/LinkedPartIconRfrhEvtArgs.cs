using System;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Event args for the event raised when a linked part icon is updated
    /// </summary>
    public class LinkedPartIconRfrhEvtArgs :
        EventArgs
    {
        /// <summary>
        /// Set only by the constructor; no setter exists, so the URI is fixed for the life of the
        /// args object.
        /// </summary>
        private Uri linkedPartUnderUpdate;

        /// <summary>
        /// Uri of linked part
        /// </summary>
        public Uri LinkedPartUnderUpdate
        {
            get
            {
                return linkedPartUnderUpdate;
            }
        }

        /// <summary>
        /// Customised constructor
        /// </summary>
        /// <param name="linkedPartUnderUpdate">Linked Part Uri</param>
        public LinkedPartIconRfrhEvtArgs(Uri linkedPartUnderUpdate)
        {
            // Null is stored as given; handlers must allow for a null URI.
            this.linkedPartUnderUpdate = linkedPartUnderUpdate;
        }
    }
}

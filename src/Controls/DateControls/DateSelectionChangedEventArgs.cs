using System;
using System.Collections.Generic;
using System.Windows;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Provides information about the DateSelectionChanged event.
    /// </summary>
    /// <QualityBand>Preview</QualityBand>
    public class DateSelectionChangedEventArgs : RoutedEventArgs
    {
        #region Member Variables

        private List<DateTime> _addedDates;
        private List<DateTime> _removedDates;

        #endregion  // Member Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DateSelectionChangedEventArgs class.
        /// </summary>
        /// <param name="id">Identifier for the DateSelectionChanged event being raised.</param>
        /// <param name="removedDates">Dates that are no longer selected.</param>
        /// <param name="addedDates">Dates that were selected.</param>
        /// <exception cref="ArgumentNullException">removedDates or addedDates is null.</exception>
        public DateSelectionChangedEventArgs(RoutedEvent id, IList<DateTime> removedDates, IList<DateTime> addedDates) : base(id)
        {
            // Both lists are checked before anything is copied, so a failing call leaves no
            // half-built event data.
            if (removedDates == null)
            {
                throw new ArgumentNullException("removedDates");
            }

            if (addedDates == null)
            {
                throw new ArgumentNullException("addedDates");
            }

            // The base constructor already received id; assigning it again keeps RoutedEvent equal
            // to id whichever path set it.
            this.RoutedEvent = id;
            // The lists are copied, so later changes to the caller's collections do not alter what
            // handlers see for this event.
            _removedDates = new List<DateTime>(removedDates);
            _addedDates = new List<DateTime>(addedDates);
        }

        /// <summary>
        /// Internal shortcut that always routes as MonthCalendar.DateSelectionChangedEvent.
        /// </summary>
        internal DateSelectionChangedEventArgs(IList<DateTime> removedDates, IList<DateTime> addedDates)
            : this(MonthCalendar.DateSelectionChangedEvent, removedDates, addedDates)
        {
        }

        /// <summary>
        /// Starts with empty lists of capacity one, for callers that fill AddedDates and
        /// RemovedDates after construction.
        /// </summary>
        internal DateSelectionChangedEventArgs()
        {
            this.RoutedEvent = MonthCalendar.DateSelectionChangedEvent;
            _removedDates = new List<DateTime>(1);
            _addedDates = new List<DateTime>(1);
        }

        #endregion  // Constructors

        #region Methods

        /// <summary>
        /// Gets a IList of DateTime objects of the dates that are no longer selected. 
        /// </summary>
        public IList<DateTime> RemovedDates
        {
            // Returns the internal list itself, so a handler that edits it changes what later
            // handlers on the route see.
            get { return _removedDates; }
        }

        /// <summary>
        /// Gets a IList of DateTime objects of the dates that are now selected.
        /// </summary>
        public IList<DateTime> AddedDates
        {
            get { return _addedDates; }
        }

        /// <summary>
        /// Invokes the event handler.
        /// </summary>
        /// <param name="genericHandler">The event handler to invoke.</param>
        /// <param name="genericTarget">The current object along the event's route.</param>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            // The cast throws InvalidCastException if a handler of another delegate type was
            // registered for this event.
            DateSelectionChangedEventHandler handler = (DateSelectionChangedEventHandler)genericHandler;
            handler(genericTarget, this);
        }

        #endregion  // Methods
    }
}

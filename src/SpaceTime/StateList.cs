using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System;
using BraveRel.Diagnostics;
using System.Collections;

namespace BraveRel.SpaceTime
{
    //The StateList collection class.

    ///<summary>Represents a collection of State.</summary>
	///<remarks>The StateList collection class.</remarks>
    public class StateList : Dictionary<Guid, State>
    {
        ///<summary>Gets or sets the file name.</summary>
        public string FilePath
        {
            get { return m_strFilePath; }
            set { m_strFilePath = value; }
        }

        ///<summary>Gets the status.</summary>
        public string Status
        {
            get { return m_strStatus; }
        }

        ///<summary>Data member of the file name property.</summary>
        private string m_strFilePath = "";
        ///<summary>Data member of the status property.</summary>
        private string m_strStatus = "NULL";

        ///<summary>Initializes a default instance of a StateList.</summary>
        public StateList()
            : base()
        {
        }

        ///<summary>Initializes an instance of a StateList for the given country.</summary>
		///<param name="country">The parent country.</param>
        public StateList(Country country)
            : base()
        {
            m_strStatus = "OK";

            // Any failure, including a null country or an unloaded cache, leaves the list partly
            // filled and puts the exception message into Status instead of throwing.
            try
            {
                // The shared cache has to be filled before it is walked, or the loop would see no
                // states.
                SpaceTimeManager.MakeSureStatesAreLoaded();

                State state;
                foreach (KeyValuePair<Guid, State> pair in SpaceTimeManager.g_lstStates)
                {
                    state = pair.Value;
                    // Skips states whose status is not "OK" and any whose state code is already in
                    // the list, so only the first state met for each code in the cache is kept.
                    if ((state.Status == "OK") && (state.CountryCode == country.CountryCode) && !ContainsStateCode(state.StateCode))
                    {
                        // Add throws on a repeated StateID, which ends the loop and is reported
                        // through Status.
                        this.Add(state.StateID, state);
                    }
                }
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        ///<summary>Initializes an instance of a StateList for the given state.</summary>
		///<param name="stateToMatch">The state.</param>
        public StateList(State stateToMatch)
            : base()
        {
            m_strStatus = "OK";

            try
            {
                SpaceTimeManager.MakeSureStatesAreLoaded();

                State state;
                foreach (KeyValuePair<Guid, State> pair in SpaceTimeManager.g_lstStates)
                {
                    state = pair.Value;
                    // Unlike the country constructor, this one neither checks state status nor
                    // skips repeated codes, so every cached entry that matches both codes is
                    // added.
                    if ((state.StateCode == stateToMatch.StateCode) && (state.CountryCode == stateToMatch.CountryCode))
                    {
                        this.Add(state.StateID, state);
                    }
                }
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        // ContainsStateCode - Each state code should be unique to identify a particular state
        private bool ContainsStateCode(string strStateCode)
        {
            State curState = null;
            // This is a linear scan over the list, so the country constructor does work that grows
            // with the square of the number of states it adds.
            foreach (KeyValuePair<Guid, State> pair in this)
            {
                curState = pair.Value;
                if (curState.StateCode == strStateCode)
                {
                    return true;
                }
            }

            return false;
        }


        ///<summary>Initializes an instance of a StateList from the given XML file.</summary>
		///<param name="strFilePath">The file name.</param>
        public StateList(string strFilePath)
            : base()
        {
            // Stays "OK" unless loading throws or a state fails to parse.
            m_strStatus = "OK";

            try
            {
                XElement root = XElement.Load(strFilePath);

                // Descendants matches "state" elements at any depth, not only direct children of
                // the root.
                IEnumerable<XElement> states = root.Descendants("state");

                LoadStates(states);
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        ///<summary>Initializes an instance of a StateList from the given XML node.</summary>
		///<param name="root">The XML node.</param>
        public StateList(XElement root)
            : base()
        {
            m_strStatus = "OK";

            try
            {
                IEnumerable<XElement> states = root.Descendants("state");

                LoadStates(states);
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        ///<summary>Loads the states from the given XML node list.</summary>
		///<param name="nodelistStates">The XML node list.</param>
		///<returns>void</returns>
        private void LoadStates(IEnumerable<XElement> nodelistStates)
        {
            State state;
            foreach (XElement node in nodelistStates)
            {
                state = new State(node);
                // The first state that fails to parse stops loading. States read before it stay in
                // the list and Status becomes "Error".
                if (state.Status == "OK")
                {
                    this.Add(state.StateID, state);
                }
                else
                {
                    m_strStatus = "Error";
                    break;
                }
            }
        }

        ///<summary>Looks up a state from the given country code and state code.</summary>
		///<param name="strCountryCode">The country code.</param>
		///<param name="strStateCode">The state code.</param>
		///<returns>The state or null if not found.</returns>
        public State GetState(string strCountryCode, string strStateCode)
        {
            State state = null;
            bool bFound = false;

            foreach (KeyValuePair<Guid, State> pair in this)
            {
                state = pair.Value;
                // The loop variable keeps the last item visited, so the flag is what tells a match
                // apart from running off the end.
                if ((state.Status == "OK") && (state.CountryCode == strCountryCode) && (state.StateCode == strStateCode))
                {
                    bFound = true;
                    break;
                }
            }

            if (!bFound)
                return null;

            return state;
        }

        /// <summary>
        /// Returns the first "OK" US state whose name matches, or null if none does.
        /// </summary>
        public State GetUSState(string strStateName)
        {
            State state = null;
            bool bFound = false;

            foreach (KeyValuePair<Guid, State> pair in this)
            {
                state = pair.Value;
                // The name match ignores case but the country code must be exactly "US". A null
                // name argument throws NullReferenceException.
                if ((state.Status == "OK") && (state.CountryCode == "US") && (state.StateName.ToLower()==strStateName.ToLower()))
                {
                    bFound = true;
                    break;
                }
            }

            if (!bFound)
                return null;

            return state;
        }
    }
}

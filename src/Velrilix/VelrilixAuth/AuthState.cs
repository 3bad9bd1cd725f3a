/*
 * Holds at most one credential per auth provider in an in-memory dictionary and mirrors it to
 * PlayerPrefs, where each provider's entry is stored as JSON under that provider's UserDataKey.
 * The constructor and Load rebuild the dictionary from disk and drop entries that lack a usable id
 * or time. Every mutating call except Reset then writes back through Save, which rewrites or
 * deletes the provider's key to match the dictionary. Reset only clears memory, so disk keeps the
 * old entries until a later save or Load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Opencoding.CommandHandlerSystem;
using VelrilixServices.LitJson;

/*
 * Keeps the credentials linked to the player's account, one per auth provider, together with the time
 * they were added and the player name known for them, and persists them in the PlayerPrefs.
 */
public class AuthState {
    public const string USER_DATA_PREFIX = "credential_";

    public AuthState( List< IAuthProvider > providers ) {
		Load( providers );
    }

    public Dictionary< IAuthProvider, CredentialData > Credentials { get; private set; }
    /// <summary>
    /// True as soon as any provider has a credential in memory; it says nothing about whether a
    /// token is valid.
    /// </summary>
    public bool Authenticated { get { return Credentials.Count > 0; } }

    public void Load( List< IAuthProvider > providers ) {
        // Replaces the dictionary rather than clearing it, so a reference taken earlier through
        // Credentials keeps the old contents.
        Credentials = new Dictionary< IAuthProvider, CredentialData >();

		foreach( var provider in providers ) {
			if( !PlayerPrefs.HasKey( provider.UserDataKey ) ) continue;

			var credentialData = JsonMapper.ToObject< CredentialData >( PlayerPrefs.GetString( provider.UserDataKey ) );
			AddCredentialFromDisk( provider, credentialData );
		}
    }

    public void Reset() {
        Credentials.Clear();
    }

    public void AddNewCredential( IAuthProvider provider, string credentialId, string playerName = "" ) {
		// An existing credential for the provider is kept unchanged, so a second add with another
		// id is ignored and nothing is saved.
		if( Credentials.ContainsKey( provider ) ) return;

		var time = SystemTime.Now;
        // A null or empty name goes through the two-argument constructor, which stores
        // string.Empty, so PlayerName is never null here.
        if( string.IsNullOrEmpty( playerName ) ) {
            Credentials[ provider ] = new CredentialData( credentialId, time );
        }
        else {
            Credentials[ provider ] = new CredentialData( credentialId, time, playerName );
		}

		Save( provider );
	}

    public void SetPlayerNameForProvider( IAuthProvider provider, string playerName ) {
		if( !Credentials.ContainsKey( provider ) ) return;

        Credentials[ provider ].SetPlayerName( playerName );
		Save( provider );
    }

	public string TryToGetPlayerNameForProvider( IAuthProvider provider ) {
		string playerName = null;

		if( Credentials.ContainsKey( provider ) ) {
			playerName = Credentials[ provider ].PlayerName;
		}

		// A missing credential and an empty stored name both give null, so callers can fall
		// through to the next provider.
		return string.IsNullOrEmpty( playerName ) ? null : playerName;
	}

	public void RemoveCredential( IAuthProvider provider ) {
		if( !Credentials.ContainsKey( provider ) ) return;

		Credentials.Remove( provider );
		// Save finds the provider gone from the dictionary and deletes its PlayerPrefs key.
		Save( provider );
	}

	public void RemoveAllCredentials( List< IAuthProvider > providers ) {
        Credentials = new Dictionary< IAuthProvider, CredentialData >();
		// Saving every listed provider against the now empty dictionary deletes each of their
		// keys; providers not in the list keep their stored entries.
		Save( providers );
	}

    public IAuthProvider GetMostRecentCredential() {
        if( !Authenticated ) return null;

        IAuthProvider provider = null;
        DateTime minDate = Gilbert.Epoch;
        foreach( var kv in Credentials ) {
	        // Keeps the strictly newest TimeAdded, and on equal times the first one met wins.
	        // Credentials not later than the epoch value are never chosen, so the result can be
	        // null even while Authenticated is true.
	        if( kv.Value.TimeAdded <= minDate ) continue;

	        minDate = kv.Value.TimeAdded;
	        provider = kv.Key;
        }

        return provider;
    }

    public bool AuthenticatedWithTypeAndIdentifier( IAuthProvider provider, string credentialIdentifier ) {
        CredentialData storedCredential;
        // TryGetValue leaves storedCredential null for an unknown provider, and the null check
        // below turns that into false.
        Credentials.TryGetValue( provider, out storedCredential );

        return storedCredential != null && storedCredential.Id == credentialIdentifier;
    }

    private void AddCredentialFromDisk( IAuthProvider provider, CredentialData credentialData ) {
        if( Credentials.ContainsKey( provider ) ) return;
	    // Drops entries with no id or with a time that failed to parse, since CredentialData sets
	    // default DateTime in that case.
	    if( credentialData == null ||
		    string.IsNullOrEmpty( credentialData.Id ) ||
		    credentialData.TimeAdded == default( DateTime )
	    )
		    return;
	    // A missing player_name field is normalised to empty, matching the non-null PlayerName
	    // that AddNewCredential stores.
	    if( credentialData.PlayerName == null ) credentialData.SetPlayerName( string.Empty );

	    Credentials[ provider ] = credentialData;
    }

    private void Save( List< IAuthProvider > providers ) {
        foreach( var provider in providers ) Save( provider );
	}

    /// <summary>
    /// A present entry rewrites the provider's JSON; an absent entry deletes the key if there is
    /// one.
    /// </summary>
    private void Save( IAuthProvider provider ) {
        if( Credentials.ContainsKey( provider ) ) {
	        PlayerPrefs.SetString( provider.UserDataKey, JsonMapper.ToJson( Credentials[ provider ] ) );
        }
        else if( PlayerPrefs.HasKey( provider.UserDataKey ) ) {
	        PlayerPrefs.DeleteKey( provider.UserDataKey );
        }
    }
}

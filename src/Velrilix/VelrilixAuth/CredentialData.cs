/*
 * Holds one provider credential's id, player name and time added, and maps them to JSON through
 * LitJson aliases, with the time written as a string of epoch milliseconds.
 */
using System;
using VelrilixServices.LitJson;

/*
 * The data stored for a single credential of an authentication provider.
 */
public class CredentialData {
    /// <summary>
    /// Used when AuthState reads JSON from PlayerPrefs; values then come in through the aliased
    /// properties.
    /// </summary>
    public CredentialData() { }
    public CredentialData( string id, DateTime timeAdded ) {
        Id = id;
        TimeAdded = timeAdded;
        PlayerName = string.Empty;
    }

    public CredentialData( string id, DateTime timeAdded, string playerName ) {
        Id = id;
        TimeAdded = timeAdded;
        PlayerName = playerName;
    }

    public DateTime TimeAdded { get; private set; }

    [ JsonAlias( "id" ) ]
    public string Id { get; private set; }

    [ JsonAlias( "player_name" ) ]
    public string PlayerName { get; private set; }

    /// <summary>
    /// Serialized in place of TimeAdded; a value that does not parse sets default DateTime, which
    /// AuthState's load rejects.
    /// </summary>
    [ JsonAlias( "time_added" ) ]
    private string TimeAddedString {
        get { return TimeAdded.MillisecondsSinceEpoch().ToString(); }
        set {
            try {
                TimeAdded = SystemTime.ConvertMillisToDateTimeUtc( long.Parse( value ) );
            }
            catch( Exception ) { //parse exception
                TimeAdded = default( DateTime );
            }
        }
    }

    public void SetPlayerName( string name ) {
        PlayerName = name;
    }

    public override string ToString() {
        return JsonMapper.ToJson( this );
    }
}

/*
 * Holds one depot of reference data as an array of documents, each wrapping an entity and, for
 * writable ones, a list of alternative values. ApplyABTests writes matching alternative values
 * into the entities in place, and RemoveInactive filters out entities flagged inactive while
 * clearing those alternative values. Both treat each document as a WritableDocument and each
 * entity as a string-keyed dictionary.
 */
using System.Collections.Generic;

using VelrilixServices.LitJson;
using Model;

/// <summary>
/// Wrapper for Depots from the reference data.
/// </summary>
public class ReferenceDepot<T>
{
    [JsonAlias( "entities" )] public readonly Document[] Documents;

    public ReferenceDepot()
    {
    }

    public ReferenceDepot( List<WritableDocument> documents )
    {
        Documents = documents.ToArray();
    }

    /// <summary>
    /// Copies the entities into a new array in document order; the depot itself is unchanged.
    /// </summary>
    public T[] All()
    {
        T[] docs = new T[Documents.Length];
        for( int i = 0; i < docs.Length; i++ )
        {
            docs[i] = Documents[i].Entity;
        }

        return docs;
    }

    /// <summary>
    /// Clears AltValues on every document in place, even when nothing is removed. An entity whose
    /// "active" is true is kept with the key stripped, one whose "active" is false is dropped, and
    /// one without the key is kept. For example, 5 documents with one false yield a new depot of 4;
    /// when all are kept it returns null rather than a copy.
    /// </summary>
    public ReferenceDepot<T> RemoveInactive()
    {
        var activeDocs = new List<WritableDocument>();
        foreach( WritableDocument doc in Documents )
        {
            if( doc.AltValues.Length > 0 )
            {
                doc.AltValues = new Dictionary<string,object>[0];
            }

            var rawDoc = doc.Entity as Dictionary<string, object>;
            if( rawDoc.ContainsKey( "active" ) )
            {
                if( (bool)rawDoc[ "active" ] )
                {
                    rawDoc.Remove( "active" );
                    activeDocs.Add( doc );
                }
            }
            else
            {
                activeDocs.Add( doc );
            }
        }
        if( activeDocs.Count < Documents.Length )
        {
            return new ReferenceDepot<T>( activeDocs );
        }

        return null;
    }

    public void ApplyABTests( Dictionary<string, string> abTests )
    {
        foreach( WritableDocument doc in Documents )
        {
            foreach( var av in doc.AltValues )
            {
                var arg = av[ "args" ] as string;
                // args must hold exactly two comma-separated parts, such as "test, variant"; any
                // other shape is ignored.
                var args = arg.Split( ',' );
                if( args.Length == 2 )
                {
                    // Only the variant is trimmed before comparing, not the test name. When
                    // several matching alt values name one attribute, the last one's value wins.
                    if( abTests.ContainsKey( args[0] ) && abTests[ args[0] ] == args[ 1 ].Trim() )
                    {
                        // NOTE: assumes all Entities are Dictionaries!
                        var entity = doc.Entity as Dictionary<string, object>;
                        string key = av[ "attribute" ] as string;
                        if( key != null )
                        {
                            entity[ key ] = av[ "value" ];
                        }
                    }
                }
            }
        }
    }

    public class Document
    {
        [JsonAlias( "document" )] public readonly T Entity;

        public Document()
        {
        }

        public Document( T entity )
        {
            Entity = entity;
        }
    }

    public class WritableDocument : Document
    {
        /// <summary>
        /// Settable, unlike Entity, so RemoveInactive can empty it; after that, ApplyABTests finds
        /// nothing to apply.
        /// </summary>
        [JsonAlias( "alt_values" )] public Dictionary<string, object>[] AltValues
        { get; set; }

        public WritableDocument( T entity, List<Dictionary<string, object>> altValues )
            : base( entity )
        {
            AltValues = altValues.ToArray();
        }
    }
}

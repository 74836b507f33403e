// Stand-in for the legacy MongoDB driver API (MongoClient.GetServer, MongoServer, MongoDatabase,
// MongoCollection<T>.FindAll), which no served driver has: each call hands on to the served driver
// (IMongoDatabase, IMongoCollection<T>).
using System.Collections;
using System.Collections.Generic;

namespace MongoDB.Driver
{
    public static class MongoClientExtensions
    {
        public static MongoServer GetServer(this MongoClient client) => new MongoServer(client);
    }

    public class MongoServer
    {
        private readonly MongoClient _client;

        internal MongoServer(MongoClient client)
        {
            _client = client;
        }

        public MongoDatabase GetDatabase(string databaseName) => new MongoDatabase(_client.GetDatabase(databaseName));
    }

    public class MongoDatabase
    {
        private readonly IMongoDatabase _database;

        internal MongoDatabase(IMongoDatabase database)
        {
            _database = database;
        }

        public MongoCollection<TDefaultDocument> GetCollection<TDefaultDocument>(string collectionName)
            => new MongoCollection<TDefaultDocument>(_database.GetCollection<TDefaultDocument>(collectionName));
    }

    public class MongoCollection<TDefaultDocument>
    {
        private readonly IMongoCollection<TDefaultDocument> _collection;

        internal MongoCollection(IMongoCollection<TDefaultDocument> collection)
        {
            _collection = collection;
        }

        public MongoCursor<TDefaultDocument> FindAll() => new MongoCursor<TDefaultDocument>(_collection);
    }

    /// <summary>All documents of a collection, read from the server when enumerated.</summary>
    public class MongoCursor<TDocument> : IEnumerable<TDocument>
    {
        private readonly IMongoCollection<TDocument> _collection;

        internal MongoCursor(IMongoCollection<TDocument> collection)
        {
            _collection = collection;
        }

        public IEnumerator<TDocument> GetEnumerator() => _collection.Find(FilterDefinition<TDocument>.Empty).ToEnumerable().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// A session channel of contract T to the application server at host, port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/KGnWebSeWCF"));
            KnowObjectArrays(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// Mono's WCF ignores [ServiceKnownType], so each operation's serializer is given object[]
        /// here, for an object parameter or return that holds an array.
        /// </summary>
        public static void KnowObjectArrays(ServiceEndpoint endpoint)
        {
            foreach (var operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new ObjectArraySerializer(operation));
            }
        }

        class ObjectArraySerializer : DataContractSerializerOperationBehavior
        {
            public ObjectArraySerializer(OperationDescription operation) : base(operation) { }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
            }
        }
    }
}

// Stand-in for the application server, which is not to be had here: the service behind
// ServiceReference.IKGnWebSeWCF, one instance a session.
using System;
using System.ServiceModel;
using KGnWebSeBD.ServiceReference;

namespace KGnWebSeWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Service : IKGnWebSeWCF
    {
        object user;

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            if (Convert.ToString(pDataIN[0]) == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = pDataIN[0];
            pDataOUT = new[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) => throw new NotImplementedException();
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) => throw new NotImplementedException();
        public object AS_DataRequest(string ProviderName, object[] Data) => throw new NotImplementedException();
        public object AS_GetProviderNames() => throw new NotImplementedException();
        public object AS_GetParams(string ProviderName, ref object OwnerData) => throw new NotImplementedException();
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) => throw new NotImplementedException();
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) => throw new NotImplementedException();
        public int Generic(object[] pDataIN, out object[] pDataOUT) => throw new NotImplementedException();
        public DateTime BuscarFechaServidor() => throw new NotImplementedException();
        public void ActualizarSalidas(string pStCodProg) => throw new NotImplementedException();
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) => throw new NotImplementedException();
        public int GenerarRMT(object[] pDataIN) => throw new NotImplementedException();
        public void AsignaEmpresa(object[] pDataIN) => throw new NotImplementedException();
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) => throw new NotImplementedException();
        public int ProbarConexion(object[] pDataIn, out object[] pDataOut, out string pStError) => throw new NotImplementedException();
    }
}

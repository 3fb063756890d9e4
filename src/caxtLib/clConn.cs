/*
 * Reads parking movements from PostgreSQL into a DataTable. Rows are always limited to entries
 * from the last 24 hours, and can be narrowed further to vehicles that have left or are still
 * inside.
 */
using System.Data;
using Npgsql;
namespace caxtLib
{
    public class clConn
    {
        // tipo 3: todos os movimentos das últimas 24 horas; 4: os que já saíram; 5: os que ainda estão no shopping
        public DataTable consultarFluxoEstacionamento( int tipo )
        {
            // The window start is bound as a parameter. Any tipo other than 4 or 5 adds no filter,
            // so 3 and unknown values return every movement in the window.
            string strSql = "select * from movimento where movDatEnt >= @inicio";
            if( tipo == 4 )
            {
                strSql = strSql + " and movDatSai is not null";
            }
            if( tipo == 5 )
            {
                strSql = strSql + " and movDatSai is null";
            }
            DataTable dtFluxo = new DataTable();
            using( NpgsqlConnection conexao = new NpgsqlConnection( System.Configuration.ConfigurationManager.ConnectionStrings["estacionamento"].ConnectionString ) )
            {
                conexao.Open();
                NpgsqlCommand comando = new NpgsqlCommand( strSql, conexao );
                // Example: a vehicle that entered 30 hours ago is excluded even if it never left.
                comando.Parameters.AddWithValue( "inicio", System.DateTime.Now.AddDays( -1 ) );
                dtFluxo.Load( comando.ExecuteReader() );
            }
            return dtFluxo;
        }
    }
}

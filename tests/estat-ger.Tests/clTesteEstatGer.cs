/*
 * Integration tests seed the movimento table, run the built estat-ger program as a child process,
 * and check its output, exit code and the emails caught by a local netDumbster server. The
 * program's own config file supplies both the database connection and the SMTP port, so the fake
 * server listens where the program sends. Each test starts the server before running the program.
 */
using System;
using System.Diagnostics;
using System.Linq;
using netDumbster.smtp;
using Npgsql;
using Xunit;
namespace estatGer.Tests
{
    // Roda o estat-ger.dll compilado como num agendamento: a pasta de trabalho guarda a lista de emails.
    public class clTesteEstatGer
    {
        static readonly string programa = System.IO.Path.Combine( System.AppContext.BaseDirectory, "estat-ger.dll" );
        static readonly System.Configuration.Configuration configuracao = System.Configuration.ConfigurationManager.OpenExeConfiguration( programa );
        static readonly int portaSmtp = System.Convert.ToInt32( configuracao.AppSettings.Settings["smtpPort"].Value );

        /// <summary>
        /// Writes the email list one address per line, then runs the program with a fresh temporary
        /// working folder. It asserts the exit code and returns everything the program printed.
        /// </summary>
        static string executar( int codigoSaida, params string[] emails )
        {
            string pasta = System.IO.Directory.CreateTempSubdirectory().FullName;
            System.IO.File.WriteAllLines( System.IO.Path.Combine( pasta, "C:\\util-estacionamento\\lista-email-estacionamento.txt" ), emails );
            ProcessStartInfo info = new ProcessStartInfo( "dotnet", programa );
            info.WorkingDirectory = pasta;
            info.RedirectStandardOutput = true;
            using( Process processo = System.Diagnostics.Process.Start( info ) )
            {
                // Output is drained before WaitForExit, so a full pipe cannot stall the child
                // while the test waits.
                string saida = processo.StandardOutput.ReadToEnd();
                processo.WaitForExit();
                Assert.Equal( codigoSaida, processo.ExitCode );
                return saida;
            }
        }

        // entrada e saída em horas a partir de agora, nas meias horas, para que nenhuma vire de hora durante o teste
        static void semear( params double?[] movimentos )
        {
            DateTime agora = System.DateTime.Now;
            using( NpgsqlConnection conexao = new NpgsqlConnection( configuracao.ConnectionStrings.ConnectionStrings["estacionamento"].ConnectionString ) )
            {
                conexao.Open();
                // Emptying the table first makes every count depend only on the seeded rows.
                new NpgsqlCommand( "truncate movimento", conexao ).ExecuteNonQuery();
                // Values come in entry/exit pairs, so the length must be even and every entry
                // non-null. A null exit is stored as NULL, meaning the vehicle is still inside.
                for( int i = 0; i < movimentos.Length; i = i + 2 )
                {
                    NpgsqlCommand comando = new NpgsqlCommand( "insert into movimento (movDatEnt, movDatSai) values (@ent, @sai)", conexao );
                    comando.Parameters.AddWithValue( "ent", agora.AddHours( movimentos[i].Value ) );
                    comando.Parameters.AddWithValue( "sai", movimentos[i + 1] == null ? (object)DBNull.Value : agora.AddHours( movimentos[i + 1].Value ) );
                    comando.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void imprimeAs12HorasEEnviaORelatorioACadaEmail()
        {
            // The pair entering 30 hours ago falls outside the 24-hour window. That leaves 4
            // movements: two with exits (-5.5/-1.5 and -11.5/-6.5) and two still inside (-3.5 and
            // -0.5), matching the totals asserted below.
            semear( -3.5, null, -5.5, -1.5, -11.5, -6.5, -0.5, null, -30, null );
            using( SimpleSmtpServer servidor = SimpleSmtpServer.Start( portaSmtp ) )
            {
                string saida = executar( 0, "gerencia@shopping.example", "ti@shopping.example" );

                // Index 5 of the space split is the number right after the label. Twelve such
                // period lines are expected.
                int[] contagens = saida.Split( '\n' ).Where( l => l.StartsWith( "Quantidade de veículos no período: " ) ).Select( l => System.Convert.ToInt32( l.Split( ' ' )[5] ) ).ToArray();
                Assert.Equal( new[] { 1, 2, 2, 1, 1, 0, 1, 1, 1, 1, 1, 0 }, contagens );
                // Sorting makes the check independent of the order the emails were sent.
                Assert.Equal( new[] { "gerencia@shopping.example", "ti@shopping.example" }, servidor.ReceivedEmail.Select( m => m.ToAddresses[0].Address ).OrderBy( e => e ).ToArray() );
                foreach( SmtpMessage mensagem in servidor.ReceivedEmail )
                {
                    Assert.Equal( "ti@shopping.example", mensagem.FromAddress.Address );
                    Assert.StartsWith( "Estatísticas Estacionamento - ", mensagem.Subject );
                    Assert.EndsWith( " - 2", mensagem.Subject );
                    Assert.Contains( "Content-Type: text/html", mensagem.Data );
                    string corpo = mensagem.MessageParts[0].BodyData;
                    Assert.Contains( "Veículos no Shopping</td><td align = 'center'>2<", corpo );
                    Assert.Contains( "Total de Saídas</td><td align = 'center'>2<", corpo );
                    Assert.Contains( "Total Geral</td><td align = 'center'>4<", corpo );
                }
            }
        }

        [Fact]
        public void emailComErroNaoImpedeOsSeguintesEDaCodigoDeSaida1()
        {
            using( SimpleSmtpServer servidor = SimpleSmtpServer.Start( portaSmtp ) )
            {
                // The malformed address makes its send fail, yet the next address still receives
                // its email, and the run ends with exit code 1.
                string saida = executar( 1, "email-sem-arroba", "ti@shopping.example" );
                Assert.Contains( "ocorreu um erro, favor verificar na linha 208 - ", saida );
                Assert.Equal( "ti@shopping.example", Assert.Single( servidor.ReceivedEmail ).ToAddresses[0].Address );
            }
        }
    }
}

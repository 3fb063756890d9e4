/*
 * Builds a parking-flow report from tables returned by clConn and emails it as HTML to every
 * address in a text file. Main takes one timestamp, then for each of the twelve hourly instants
 * before it counts rows of the argument-3 table whose movDatEnt is at or before that instant. From
 * each count it subtracts rows of the argument-4 table that entered at or before the instant and
 * left strictly before it. The twelve net counts and the row counts of the argument-3, -4 and -5
 * tables go into one HTML string and to the console. The address list is read through clGeral, and
 * clEmail sends the same body to each address, each send in its own try.
 */
using System;
using System.Data;
using caxtLib;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace estatGer
{
internal static class Module1
{
[STAThread]
public static void Main()
{
clEmail varclEmail = new clEmail();
clConn varclConn = new clConn();
        // Captured once, so every hourly instant, table label, console line and subject uses the
        // same reference time, even if the queries or sends take a while.
        DateTime horarioatual = System.DateTime.Now;
        var dtFluxo = varclConn.consultarFluxoEstacionamento( 3 );
        // Raw row count of the argument-3 table, taken before any time filtering; it later fills
        // the "Total Geral" cell.
        var qtdtotal = dtFluxo.Rows.Count;
        // qtd_total_N holds the net count for the instant N hours before horarioatual; all twelve
        // start at zero.
        int qtd_total_1 = default, qtd_total_2 = default, qtd_total_3 = default, qtd_total_4 = default, qtd_total_5 = default, qtd_total_6 = default, qtd_total_7 = default, qtd_total_8 = default, qtd_total_9 = default, qtd_total_10 = default, qtd_total_11 = default, qtd_total_12 = default;
        // The offset runs from -1 down to -12; the loop stops once it reaches -13, so there are
        // exactly twelve passes over the table.
        int deslocamento_horas = -1;
        for (; deslocamento_horas > -13; deslocamento_horas = checked(deslocamento_horas - 1))
        {
            // Each pass scans the whole table, so a row is counted in every window whose instant
            // is at or after its entry. For example, a row that entered 5 hours ago is counted in
            // qtd_total_1 to qtd_total_5, and a row that entered 90 minutes ago only in
            // qtd_total_1.
            foreach (DataRow row in dtFluxo.Rows)
            {
                // Late-bound Visual Basic comparison between the column value and a DateTime. The
                // row counts when its entry is at or before the instant, equality included.
                if (Operators.ConditionalCompareObjectLessEqual(row["movDatEnt"], horarioatual.AddHours(deslocamento_horas), false))
                {
						// Only one of these twelve branches can match on any pass, so each pass
						// changes only the counter for the current offset.
						if(deslocamento_horas == -1)
						{
							qtd_total_1 = qtd_total_1 + 1;
						}
						if(deslocamento_horas == -2)
						{
							qtd_total_2 = qtd_total_2 + 1;
						}
						if(deslocamento_horas == -3)
						{
							qtd_total_3 = qtd_total_3 + 1;
						}
						if(deslocamento_horas == -4)
						{
							qtd_total_4 = qtd_total_4 + 1;
						}
						if(deslocamento_horas == -5)
						{
							qtd_total_5 = qtd_total_5 + 1;
						}
						if(deslocamento_horas == -6)
						{
							qtd_total_6 = qtd_total_6 + 1;
						}
						if(deslocamento_horas == -7)
						{
							qtd_total_7 = qtd_total_7 + 1;
						}
						if(deslocamento_horas == -8)
						{
							qtd_total_8 = qtd_total_8 + 1;
						}
						if(deslocamento_horas == -9)
						{
							qtd_total_9 = qtd_total_9 + 1;
						}
						if(deslocamento_horas == -10)
						{
							qtd_total_10 = qtd_total_10 + 1;
						}
						if(deslocamento_horas == -11)
						{
							qtd_total_11 = qtd_total_11 + 1;
						}
						if(deslocamento_horas == -12)
						{
							qtd_total_12 = qtd_total_12 + 1;
						}
                }
            }
        }
        // dtFluxo now holds the argument-4 table. These rows are subtracted from the totals built
        // above, which is why this block must run after the counting loop.
        dtFluxo = varclConn.consultarFluxoEstacionamento( 4 );
        deslocamento_horas = -1;
        for (; deslocamento_horas > -13; deslocamento_horas = checked(deslocamento_horas - 1))
        {
            foreach (DataRow row in dtFluxo.Rows)
            {
                // AndObject evaluates both late-bound comparisons before combining them, and
                // ToBoolean turns the result into the if condition. Entry uses at-or-before and
                // exit uses strictly-before, so a row whose MovDatSai equals the instant is not
                // subtracted. Example: entered 4h ago and left 2h ago gives minus one for
                // qtd_total_2 and qtd_total_3 only.
                if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectLessEqual(row["movDatEnt"], horarioatual.AddHours(deslocamento_horas), false), Operators.CompareObjectLess(row["MovDatSai"], horarioatual.AddHours(deslocamento_horas), false))))
                {
						if(deslocamento_horas == -1)
						{
							qtd_total_1 = qtd_total_1 - 1;
						}
						if(deslocamento_horas == -2)
						{
							qtd_total_2 = qtd_total_2 - 1;
						}
						if(deslocamento_horas == -3)
						{
							qtd_total_3 = qtd_total_3 - 1;
						}
						if(deslocamento_horas == -4)
						{
							qtd_total_4 = qtd_total_4 - 1;
						}
						if(deslocamento_horas == -5)
						{
							qtd_total_5 = qtd_total_5 - 1;
						}
						if(deslocamento_horas == -6)
						{
							qtd_total_6 = qtd_total_6 - 1;
						}
						if(deslocamento_horas == -7)
						{
							qtd_total_7 = qtd_total_7 - 1;
						}
						if(deslocamento_horas == -8)
						{
							qtd_total_8 = qtd_total_8 - 1;
						}
						if(deslocamento_horas == -9)
						{
							qtd_total_9 = qtd_total_9 - 1;
						}
						if(deslocamento_horas == -10)
						{
							qtd_total_10 = qtd_total_10 - 1;
						}
						if(deslocamento_horas == -11)
						{
							qtd_total_11 = qtd_total_11 - 1;
						}
						if(deslocamento_horas == -12)
						{
							qtd_total_12 = qtd_total_12 - 1;
						}
                }
            }
        }
        // Row count of the argument-5 table. It fills the "Veículos no Shopping" cell and is also
        // appended to the email subject.
        dtFluxo = varclConn.consultarFluxoEstacionamento( 5 );
        var qtd_entradas = dtFluxo.Rows.Count;
        // The argument-4 table is fetched again, and its row count fills the "Total de Saídas"
        // cell.
        dtFluxo = varclConn.consultarFluxoEstacionamento( 4 );
        var qtd_saidas = dtFluxo.Rows.Count;
        // One HTML body is built once and reused for every recipient. The first table holds the
        // timestamp and the three row counts. The second table pairs qtd_total_1 to qtd_total_12
        // with horarioatual minus 1 to 12 hours, in that order, so each counter must stay aligned
        // with its offset.
        string strMensagem = "<img src=\"https://www.shopping.example/img/logo.PNG\" width= 300> " + "<table cellpadding='1' cellspacing='0' border=1 borderColor=#F7F7F7 >" + "<tr border=0 bgcolor='#F7F7F7'><font size=2 face=arial color=#6d7065>Estatística atualizada em: " + System.Convert.ToString( horarioatual ) + "<td colspan='2' width = 300 align = 'center'></td></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>Veículos no Shopping</td><td align = 'center'>" + System.Convert.ToString( qtd_entradas ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>Total de Saídas</td><td align = 'center'>" + System.Convert.ToString( qtd_saidas ) + "</td></font></tr> " + " <tr><font size=4 face=arial color=#6d7065><td align = 'center'>Total Geral</td><td align = 'center'>" + System.Convert.ToString( qtdtotal ) + "</td></font></tr> " + "</table><br><br><br> " + "<table cellpadding='1' cellspacing='0' border=1 borderColor=#F7F7F7 >" + "<tr bgcolor='#ffffff'><font size=2 face=arial color=#6d7065><td width = 150 align = 'center'>Quantidade de Veículos</td><td width = 150 align = 'center'>Horário de Apuração</td></tr> " + "<tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString(qtd_total_1) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-1d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_2 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-2d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_3 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-3d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_4 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-4d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_5 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-5d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_6 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-6d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_7 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-7d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_8 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-8d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_9 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-9d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_10 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-10d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_11 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-11d) ) + "</td></font></tr> " + " <tr><font size=2 face=arial color=#6d7065><td align = 'center'>" + System.Convert.ToString( qtd_total_12 ) + "</td><td align = 'center'>" + System.Convert.ToString( horarioatual.AddHours(-12d) ) + "</td></font></tr> </table></br>";
        // Prints to the console the same twelve count and instant pairs as the second HTML table,
        // in the same order.
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_1 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-1d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_2 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-2d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_3 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-3d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_4 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-4d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_5 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-5d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_6 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-6d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_7 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-7d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_8 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-8d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_9 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-9d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_10 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-10d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_11 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-11d) ) );
        System.Console.WriteLine( "Quantidade de veículos no período: " + System.Convert.ToString( qtd_total_12 ) + " - " + System.Convert.ToString( horarioatual.AddHours(-12d) ) );
        clGeral varclGeral = new clGeral();
        // Prints the working directory, then the list path. The path is absolute, so the working
        // directory does not change which file is read.
        System.Console.WriteLine( System.IO.Directory.GetCurrentDirectory() );
        varclGeral.Source = "C:\\util-estacionamento\\lista-email-estacionamento.txt";
        System.Console.WriteLine( varclGeral.Source );
        // Source is set before fOpenText runs, and readerArr is read only after it, so the
        // addresses come from the file named above.
        varclGeral.fOpenText();
        var strEmailList = varclGeral.readerArr;
        // Each element of readerArr is used as one recipient address, and the same message goes to
        // each.
        foreach (string strEmail in strEmailList)
        {
        // The try wraps a single send, so a failure for one address is reported and the loop goes
        // on to the next address.
        try
                {
                    System.Console.Write( "enviando email para: " + strEmail );
                    // The subject joins the timestamp with the argument-5 row count. The third
                    // argument passes the fixed address string to envioTeste, and the fourth
                    // passes the prebuilt HTML body.
                    varclEmail.envioTeste( strEmail, "Estatísticas Estacionamento - " + System.Convert.ToString( horarioatual ) + " - " + System.Convert.ToString( qtd_entradas ), "ti@shopping.example", strMensagem );
                }
        catch (Exception emailerror)
        {
		        // Sets the Visual Basic runtime error state while the exception is handled;
		        // ClearProjectError below resets it before the next iteration.
		        ProjectData.SetProjectError( emailerror );
            System.Console.Write( "ocorreu um erro, favor verificar na linha 208 - " + emailerror.Message );
            // A nonzero exit code lets whatever launched the process see that at least one send
            // failed, even though all remaining addresses are still tried.
            System.Environment.ExitCode = 1;
            ProjectData.ClearProjectError();
        }
        }
    }
}
}

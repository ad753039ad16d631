/*
 * Declares every call the journal system can make on the client. These cover login and logout,
 * inserting and deleting services, medicines, analyses, diagnoses and posts, patient master data,
 * journal open and close events, data requests and commands. Most calls take ClientIdentifier
 * first and return an int; hentData, hentDataAsynk and hentAsynkResultat return strings. Each
 * later form of a call carries a number suffix, keeps the earlier form's parameters and adds more.
 * Both forms stay in the interface, so every implementer must provide every version.
 */
using System;

namespace Sentinel
{
	/// <summary>
	/// What the journal (EHR) system calls on the client: implemented by JournalInterface, which
	/// the client serves over remoting, and by Client.
	/// </summary>
	public interface ISentinelInterfaceInternal
	{
		/// <summary>
		/// sletYdelse takes only ClientIdentifier and lokalid, so lokalid is the only key by which
		/// a record inserted here can be named again; the same holds for each slet call and its
		/// insert.
		/// </summary>
		int indsaetYdelse(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String ydelseskode, String ydelsestekst);
		/// <summary>
		/// systemLogin and systemLogin2 are the only calls without a ClientIdentifier; they take a
		/// system name and key instead.
		/// </summary>
		int systemLogin(String systemname, String systemkey);
		int sletYdelse(String ClientIdentifier, String lokalid);
		int sletMedicin(String ClientIdentifier, String lokalid);
		int administrer(String ClientIdentifier, String ydernr, String initialer);
		/// <summary>
		/// antalPakn and antalIte are the only Int32 fields here, and everything else is a string;
		/// indsaetMedicin2 and indsaetMedicin4 add varenummer, a float styrke and day counts.
		/// </summary>
		int indsaetMedicin(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String atckode,
			String form, String navn, String pakning, String dosKode, String dosKort, String dosLang,	String indKode, 
			String indikation, Int32 antalPakn, Int32 antalIte);
		int logUd(String ClientIdentifier, String ydernr, String initialer);
		/// <summary>
		/// _operator is the only non-string field; its name needs the underscore because operator
		/// is a reserved C# keyword.
		/// </summary>
		int indsaetAnalyse(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm);
		/// <summary>
		/// startStamdata, indsaetStamdata and slutStamdata each take a version string besides
		/// ClientIdentifier.
		/// </summary>
		int indsaetStamdata(String ClientIdentifier, String version, String cpr, String fornavn, String efternavn, String egenLaegeYdernr, String amtsKode);
		int startStamdata(String ClientIdentifier,String version);
		int sletDiagnose(String ClientIdentifier,String lokalid);
		int sletAnalyse(String ClientIdentifier,String lokalid);
		int slutStamdata(String ClientIdentifier, String version);
		int indsaetDiagnose(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String icpckode, String kodebetydning);
		int logInd(String ClientIdentifier, String ydernr, String initialer);
		int lukSentinel(String ClientIdentifier);
		/// <summary>
		/// Four Booleans follow one another: a caller passing them by position must keep the order
		/// udgaaende, fraFil, paaServer, sletEfterImport, because swapping two still compiles.
		/// </summary>
		int indsaetPost(String ClientIdentifier, String lokalid, String ydernr, String initialer, Boolean udgaaende, Boolean fraFil, Boolean paaServer, Boolean sletEfterImport, String postEllerFilNavn);
		int sletPost(String ClientIdentifier, String lokalid);
		/// <summary>
		/// These calls take two ydernr and initialer pairs, the caller's and the egenlaege pair,
		/// followed by cpr, all as strings in that order.
		/// </summary>
		int medicinOpdateret(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr);
		int lukkerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr);
		int aabnerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr);
		int registrerHaendelse(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String haendelsesKode, String haendelsesData);
		/// <summary>
		/// Adds systemversion after the name and key of systemLogin.
		/// </summary>
		int systemLogin2(String systemname, String systemkey, String systemversion);
		int administrer2(String ClientIdentifier, String ydernr, String initialer, String cpr);
		/// <summary>
		/// Version 2 inserts egenlaegeydernr and egenlaegeinitialer between initialer and cpr;
		/// every later indsaetAnalyse keeps that pair in the same place.
		/// </summary>
		int indsaetAnalyse2(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm );
		int indsaetYdelse2(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String ydelseskode, String ydelsestekst);
		/// <summary>
		/// styrke is a float, and dosPeriodeIDage and IteIntervalIDage are int, alongside the
		/// counts antalPakn and antalIte; varenummer comes before atckode.
		/// </summary>
		int indsaetMedicin2(String ClientIdentifier, String lokalid, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, String varenummer, String atckode,
			String form, String navn, float styrke, String styrkeEnhed, String styrkeTekst, String pakning, 
			String dosKode, String dosKort, String dosLang, int dosPeriodeIDage, String indKode, String indikation, Int32 antalPakn, Int32 antalIte, int IteIntervalIDage);
		int opdaterStamdata(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String fornavn, String efternavn, String regionskode);
		int indsaetDiagnose2(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String icpckode, String kodebetydning);
		/// <summary>
		/// Adds an ICD-10 code and its meaning after the ICPC pair; indsaetDiagnose4 also adds
		/// icpckilde and icd10kilde, one after each code's meaning.
		/// </summary>
		int indsaetDiagnose3(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String icpckode, 
			String kodebetydning, String icd10kode, String icd10kodebetydning);
		/// <summary>
		/// logInd2 and logUd2 extend logInd and logUd with a logindId string.
		/// </summary>
		int logInd2(String ClientIdentifier, String ydernr, String initialer, String logindId);
		int logUd2(String ClientIdentifier, String ydernr, String initialer, String logindId);
		int opdaterStamdata4(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String fornavn, String efternavn, String regionskode, string emailadresse);
		/// <summary>
		/// From version 4 on, haendelsestidspunkt follows lokalid and is a plain string, so its
		/// format rests on the caller and not on the type; producentKode follows kodebetydning.
		/// </summary>
		int indsaetAnalyse4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, String producentKode, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm);
		int indsaetMedicin4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, 
			String cpr, String varenummer, String atckode,
			String form, String navn, float styrke, String styrkeEnhed, String styrkeTekst, String pakning, 
			String dosKode, String dosKort, String dosLang, int dosPeriodeIDage, String indKode, String indikation, Int32 antalPakn, Int32 antalIte, int IteIntervalIDage);
		int indsaetDiagnose4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, 
			String icpckode, String kodebetydning, String icpckilde, String icd10kode, String icd10kodebetydning, String icd10kilde);
		int indsaetYdelse4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String ydelseskode, String ydelsestekst);
		int registrerHaendelse4(String ClientIdentifier,String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String haendelsesKode, String haendelsesData);
		/// <summary>
		/// Version 5 adds producent right after producentKode and proevetagningsTidspunkt as the
		/// last parameter.
		/// </summary>
		int indsaetAnalyse5(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, 
			String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, String producentKode, String producent, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm,
			String proevetagningsTidspunkt);
		int administrer5(String ClientIdentifier, String ydernr, String initialer, String cpr, string kontekst);
		/// <summary>
		/// Version 6 puts interfaceToken before ClientIdentifier, as the five data and command
		/// calls below also do, and adds kommentarer last.
		/// </summary>
		int indsaetAnalyse6(string interfaceToken, String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, 
			String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, String producentKode, String producent, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm,
			String proevetagningsTidspunkt, String kommentarer);
		/// <summary>
		/// Returns a string rather than the int status of the insert calls; the Int32 timeout is
		/// its last parameter.
		/// </summary>
		string hentData(string interfaceToken, string ClientIdentifier, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, string forespoergselsKode, Int32 timeout);
		/// <summary>
		/// Takes a caller-given asynkId and no timeout; the SQISvar answers built by SQIHelper
		/// carry an asynkId attribute.
		/// </summary>
		string hentDataAsynk(string interfaceToken, string ClientIdentifier,string asynkId, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, string forespoergselsKode);
		/// <summary>
		/// hentAsynkResultat and annullerAsynkData take only token, ClientIdentifier and asynkId,
		/// so that id is the sole handle tying them to an earlier hentDataAsynk.
		/// </summary>
		string hentAsynkResultat(string interfaceToken, string ClientIdentifier, string asynkId, Int32 timeout);
		Int32 annullerAsynkData(string interfaceToken, string ClientIdentifier,string asynkId);
		/// <summary>
		/// Unlike hentData it returns Int32, and it takes kommandoKode in the same place as
		/// forespoergselsKode.
		/// </summary>
		Int32 udfoerKommando(string interfaceToken, string ClientIdentifier, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, string kommandoKode);
	}
}

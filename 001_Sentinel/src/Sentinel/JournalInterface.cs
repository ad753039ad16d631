// JournalInterface.cs
// Interface for commands from external programs

using System;
using System.Runtime.Remoting.Lifetime;

namespace Sentinel
{
	/// <summary>
	/// Remotable command endpoint for external programs. Because it derives from
	/// MarshalByRefObject, a caller in another process or application domain holds a proxy, and
	/// every call runs inside this process. Each ISentinelInterfaceInternal member is a one-line
	/// pass-through to the object that Client.getInstance() returns. It keeps the argument order
	/// and returns Client's int or string unchanged, so validation, status codes and errors all
	/// come from Client. Adding or changing an operation means keeping the member here, the
	/// interface and the Client method in step.
	/// </summary>
	public class JournalInterface : MarshalByRefObject, ISentinelInterfaceInternal
	{		
        #region ISentinelInterfaceInternal Members
		/// <summary>
		/// No fields are set, so instances hold no state of their own; every call fetches its
		/// target through Client.getInstance() at the moment it runs.
		/// </summary>
		public JournalInterface()
		{
		}

		/// <summary>
		/// Nothing in this class catches exceptions, so anything Client throws goes back to the
		/// remote caller; the returned int is whatever code Client produced.
		/// </summary>
		public int indsaetYdelse(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String ydelseskode, String ydelsestekst)
		{
			return Client.getInstance().indsaetYdelse(ClientIdentifier,lokalid, ydernr, initialer, cpr, ydelseskode, ydelsestekst);		
		}

		/// <summary>
		/// Unlike most members, the login calls take no ClientIdentifier; systemname and systemkey
		/// go to Client as they are, with no null or empty check here.
		/// </summary>
		public int systemLogin(String systemname, String systemkey)
		{
			return Client.getInstance().systemLogin(systemname, systemkey);		
		}

		/// <summary>
		/// Deletions name the record only by ClientIdentifier and lokalid; sletMedicin,
		/// sletDiagnose, sletAnalyse and sletPost forward the same pair, each to its own Client
		/// method.
		/// </summary>
		public int sletYdelse(String ClientIdentifier, String lokalid)
		{
			return Client.getInstance().sletYdelse(ClientIdentifier,lokalid);		
		}

		public int sletMedicin(String ClientIdentifier, String lokalid)
		{
			return Client.getInstance().sletMedicin(ClientIdentifier, lokalid);		
		}

		/// <summary>
		/// administrer, logInd and logUd share the ClientIdentifier, ydernr, initialer triple and
		/// forward it unchanged.
		/// </summary>
		public int administrer(String ClientIdentifier, String ydernr, String initialer)
		{
			return Client.getInstance().administrer(ClientIdentifier, ydernr, initialer);		
		}

		/// <summary>
		/// antalPakn and antalIte are forwarded without a range check, so zero or negative counts
		/// reach Client unchanged.
		/// </summary>
		public int indsaetMedicin(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String atckode,
			String form, String navn, String pakning, String dosKode, String dosKort, String dosLang,	String indKode, 
			String indikation, Int32 antalPakn, Int32 antalIte)
		{
			return Client.getInstance().indsaetMedicin(ClientIdentifier, lokalid, ydernr, initialer, cpr, atckode, form, navn, pakning, dosKode, dosKort, dosLang, 
				indKode, indikation, antalPakn, antalIte);		
		}

		public int logUd(String ClientIdentifier, String ydernr, String initialer)
		{
			return Client.getInstance().logUd(ClientIdentifier, ydernr, initialer);		
		}

		/// <summary>
		/// _operator is an Int32 carried through untouched; vaerdi, refFra and refTil stay text and
		/// are not parsed here.
		/// </summary>
		public int indsaetAnalyse(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm)
		{
			return Client.getInstance().indsaetAnalyse(ClientIdentifier,lokalid, ydernr, initialer, cpr, kode, kodeansvarlig, kodebetydning, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm);		
		}

		/// <summary>
		/// startStamdata, indsaetStamdata and slutStamdata all carry the same version string;
		/// nothing in this class enforces calling them in that order, so any sequencing rule lives
		/// in Client.
		/// </summary>
		public int indsaetStamdata(String ClientIdentifier, String version, String cpr, String fornavn, String efternavn, String egenLaegeYdernr, String amtsKode)
		{
			return Client.getInstance().indsaetStamdata(ClientIdentifier, version, cpr, fornavn, efternavn, egenLaegeYdernr, amtsKode);
		}

		public int startStamdata(String ClientIdentifier,String version)
		{
			return Client.getInstance().startStamdata(ClientIdentifier, version);		
		}

		public int sletDiagnose(String ClientIdentifier,String lokalid)
		{
			return Client.getInstance().sletDiagnose(ClientIdentifier,lokalid);		
		}

		public int sletAnalyse(String ClientIdentifier,String lokalid)
		{
			return Client.getInstance().sletAnalyse(ClientIdentifier,lokalid);		
		}

		public int slutStamdata(String ClientIdentifier, String version)
		{
			return Client.getInstance().slutStamdata(ClientIdentifier, version);		
		}

		public int indsaetDiagnose(String ClientIdentifier, String lokalid, String ydernr, String initialer, String cpr, String icpckode, String kodebetydning)
		{
			return Client.getInstance().indsaetDiagnose(ClientIdentifier,lokalid, ydernr, initialer, cpr, icpckode, kodebetydning);
		}

		public int logInd(String ClientIdentifier, String ydernr, String initialer)
		{
			return Client.getInstance().logInd(ClientIdentifier, ydernr, initialer);		
		}

		/// <summary>
		/// Takes only ClientIdentifier; what closing involves is decided entirely by Client.
		/// </summary>
		public int lukSentinel(String ClientIdentifier)
		{
			return Client.getInstance().lukSentinel(ClientIdentifier);		
		}

		/// <summary>
		/// The four Booleans share a type, so swapping two of them in this call would still
		/// compile; keep their order exactly as Client declares it. postEllerFilNavn is passed as
		/// text however fraFil is set.
		/// </summary>
		public int indsaetPost(String ClientIdentifier, String lokalid, String ydernr, String initialer, Boolean udgaaende, Boolean fraFil, Boolean paaServer, Boolean sletEfterImport, String postEllerFilNavn)
		{
			return Client.getInstance().indsaetPost(ClientIdentifier, lokalid, ydernr, initialer, udgaaende, fraFil, paaServer, sletEfterImport, postEllerFilNavn);		
		}

		public int sletPost(String ClientIdentifier, String lokalid)
		{
			return Client.getInstance().sletPost(ClientIdentifier,lokalid);					
		}

		/// <summary>
		/// medicinOpdateret, lukkerJournal and aabnerJournal share one six-string signature: the
		/// caller's own ydernr and initialer plus the egenlaegeydernr and egenlaegeinitialer pair
		/// and cpr.
		/// </summary>
		public int medicinOpdateret(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
		{
			return Client.getInstance().medicinOpdateret(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr);
		}

		public int lukkerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
		{
			return Client.getInstance().lukkerJournal(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr);
		}

		public int aabnerJournal(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr)
		{
			return Client.getInstance().aabnerJournal(ClientIdentifier, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr);
		}
		
		/// <summary>
		/// haendelsesKode and haendelsesData are free strings; this class gives them no meaning and
		/// checks neither.
		/// </summary>
		public int registrerHaendelse(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String haendelsesKode, String haendelsesData)
		{
			return Client.getInstance().registrerHaendelse(ClientIdentifier, ydernr, initialer,egenlaegeydernr,egenlaegeinitialer, cpr, haendelsesKode,haendelsesData);
		}

		// V2.2
		public int systemLogin2(String systemname, String systemkey, String systemversion)
		{
			// systemversion is the only addition over systemLogin, and it goes to a separate
			// Client method.
			return Client.getInstance().systemLogin2(systemname, systemkey, systemversion);		
		}
		/// <summary>
		/// administrer2 adds cpr to administrer's arguments; administrer5 further adds kontekst.
		/// </summary>
		public int administrer2(String ClientIdentifier, String ydernr, String initialer, String cpr)
		{
			return Client.getInstance().administrer2(ClientIdentifier, ydernr, initialer, cpr);		
		}

		/// <summary>
		/// _operator is an Int32 passed through as it is; Client stores it in the _operator column
		/// of LaboratorieVaerdi.
		/// </summary>
		public int indsaetAnalyse2(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm )
		{
			return Client.getInstance().indsaetAnalyse2(ClientIdentifier,lokalid, ydernr, initialer,egenlaegeydernr,egenlaegeinitialer, cpr, kode, kodeansvarlig, kodebetydning, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm);		
		}

		/// <summary>
		/// Each numbered variant of an insert call adds parameters rather than replacing the
		/// earlier member, and forwards to its own distinctly named Client method, so earlier
		/// members stay available alongside it.
		/// </summary>
		public int indsaetYdelse2(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String ydelseskode, String ydelsestekst)
		{
			return Client.getInstance().indsaetYdelse2(ClientIdentifier,lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, ydelseskode, ydelsestekst);		
		}

		/// <summary>
		/// Several neighbouring parameters share a type: the counts antalPakn and antalIte, the day
		/// values dosPeriodeIDage and IteIntervalIDage, and many strings. A misordered argument
		/// here would compile silently. styrke is a float passed without rounding or check.
		/// </summary>
		public int indsaetMedicin2(String ClientIdentifier, String lokalid, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, String varenummer, String atckode,
			String form, String navn, float styrke, String styrkeEnhed, String styrkeTekst, String pakning, 
			String dosKode, String dosKort, String dosLang, int dosPeriodeIDage, String indKode, String indikation, Int32 antalPakn, Int32 antalIte, int IteIntervalIDage)
		{			
			return Client.getInstance().indsaetMedicin2(ClientIdentifier,lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr,  varenummer, atckode, form, navn, styrke, styrkeEnhed, styrkeTekst, pakning, dosKode, dosKort, dosLang, dosPeriodeIDage, indKode, indikation, antalPakn, antalIte, IteIntervalIDage);		
		}

		public int opdaterStamdata(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String fornavn, String efternavn, String regionskode)
		{
			return Client.getInstance().opdaterStamdata(ClientIdentifier,ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, fornavn, efternavn, regionskode);
		}

		public int indsaetDiagnose2(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String icpckode, String kodebetydning)
		{
			return Client.getInstance().indsaetDiagnose2(ClientIdentifier,lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, icpckode, kodebetydning);
		}

		/// <summary>
		/// Same as indsaetDiagnose2, plus icd10kode and icd10kodebetydning appended at the end.
		/// </summary>
		public int indsaetDiagnose3(String ClientIdentifier, String lokalid, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String icpckode, 
			String kodebetydning, String icd10kode, String icd10kodebetydning)
		{
			return Client.getInstance().indsaetDiagnose3(ClientIdentifier,lokalid, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, icpckode, kodebetydning, icd10kode, icd10kodebetydning);
		}

		/// <summary>
		/// logInd2 and logUd2 add logindId to the triple and forward it unchanged.
		/// </summary>
		public int logInd2(String ClientIdentifier, String ydernr, String initialer, String logindId)
		{
			return Client.getInstance().logInd2(ClientIdentifier,ydernr, initialer, logindId);
		}
		public int logUd2(String ClientIdentifier, String ydernr, String initialer, String logindId)
		{
			return Client.getInstance().logUd2(ClientIdentifier, ydernr, initialer,logindId);
		}

		// Version 47
		public int opdaterStamdata4(String ClientIdentifier, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String fornavn, String efternavn, String regionskode, string emailadresse)
		{
			// emailadresse is the only addition over opdaterStamdata.
			return Client.getInstance().opdaterStamdata4(ClientIdentifier,ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, cpr, fornavn, efternavn, regionskode, emailadresse);
		}

		/// <summary>
		/// The 4 variants add haendelsestidspunkt as a string right after lokalid, or first after
		/// ClientIdentifier for registrerHaendelse4; it is not parsed here, so any format check
		/// happens in Client.
		/// </summary>
		public int indsaetAnalyse4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, String producentKode, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm)
		{
			return Client.getInstance().indsaetAnalyse4(ClientIdentifier,lokalid, haendelsestidspunkt, ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, cpr, kode, kodeansvarlig, kodebetydning, producentKode, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm);		
		}

		public int indsaetMedicin4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, 
			String cpr, String varenummer, String atckode,
			String form, String navn, float styrke, String styrkeEnhed, String styrkeTekst, String pakning, 
			String dosKode, String dosKort, String dosLang, int dosPeriodeIDage, String indKode, String indikation, Int32 antalPakn, Int32 antalIte, int IteIntervalIDage)
		{			
			return Client.getInstance().indsaetMedicin4(ClientIdentifier,lokalid, haendelsestidspunkt,ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, cpr,  varenummer, atckode, form, navn, styrke, styrkeEnhed, styrkeTekst, pakning, dosKode, dosKort, dosLang, dosPeriodeIDage, indKode, indikation, antalPakn, antalIte, IteIntervalIDage);		
		}

		/// <summary>
		/// indsaetDiagnose4 follows each code and its kodebetydning with a kilde string, icpckilde
		/// and icd10kilde.
		/// </summary>
		public int indsaetDiagnose4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, 
			String icpckode, String kodebetydning, String icpckilde, String icd10kode, String icd10kodebetydning, String icd10kilde)
		{
			return Client.getInstance().indsaetDiagnose4(ClientIdentifier,lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, icpckode, kodebetydning, icpckilde, icd10kode, icd10kodebetydning, icd10kilde);
		}

		public int indsaetYdelse4(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String ydelseskode, String ydelsestekst)
		{
			return Client.getInstance().indsaetYdelse4(ClientIdentifier,lokalid, haendelsestidspunkt, ydernr, initialer, egenlaegeydernr, egenlaegeinitialer, cpr, ydelseskode, ydelsestekst);		
		}

		public int registrerHaendelse4(String ClientIdentifier,String haendelsestidspunkt, String ydernr, String initialer, String egenlaegeydernr, String egenlaegeinitialer, String cpr, String haendelsesKode, String haendelsesData)
		{
			return Client.getInstance().registrerHaendelse4(ClientIdentifier,haendelsestidspunkt, ydernr, initialer,egenlaegeydernr,egenlaegeinitialer, cpr, haendelsesKode,haendelsesData);
		}

		// Version 53
		public int indsaetAnalyse5(String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, 
			String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, String producentKode, String producent, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm,
			String proevetagningsTidspunkt)
		{
			// Adds producent after producentKode and proevetagningsTidspunkt at the end, compared
			// with indsaetAnalyse4.
			return Client.getInstance().indsaetAnalyse5(ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, 
				cpr, kode, kodeansvarlig, kodebetydning, producentKode, producent, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm,proevetagningsTidspunkt);		
		}

		public int administrer5(String ClientIdentifier, String ydernr, String initialer, String cpr, string kontekst)
		{
			return Client.getInstance().administrer5(ClientIdentifier, ydernr, initialer, cpr, kontekst);		
		}

		// KØ (Async) - Ny database - forslag den 21. feb 2005
		public int indsaetAnalyse6(string interfaceToken, String ClientIdentifier, String lokalid, String haendelsestidspunkt, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, 
			String cpr, String kode, String kodeansvarlig, 
			String kodebetydning, String producentKode, String producent, Int32 _operator, String vaerdi, String enhed, String refFra, String refTil, String refText, String abnorm,
			String proevetagningsTidspunkt, String kommentarer)
		{
			// Begins with interfaceToken, as every member below does; kommentarer is appended
			// after proevetagningsTidspunkt.
			return Client.getInstance().indsaetAnalyse6(interfaceToken, ClientIdentifier, lokalid, haendelsestidspunkt, ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, 
				cpr, kode, kodeansvarlig, kodebetydning, producentKode, producent, _operator, vaerdi, enhed, refFra, refTil, refText, abnorm,proevetagningsTidspunkt, kommentarer);		
		}

		
		/// <summary>
		/// Returns Client's string as it is. timeout is the wait for the answer in milliseconds and
		/// is forwarded without a range check.
		/// </summary>
		public string hentData(string interfaceToken, string ClientIdentifier, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, string forespoergselsKode, Int32 timeout)
		{
			return Client.getInstance().hentData(interfaceToken, ClientIdentifier, ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, cpr,forespoergselsKode, timeout);
		}

		/// <summary>
		/// hentDataAsynk, hentAsynkResultat and annullerAsynkData are linked only through asynkId.
		/// This class keeps no table of ids, so Client alone matches a later fetch or cancel to its
		/// request.
		/// </summary>
		public string hentDataAsynk(string interfaceToken, string ClientIdentifier,string asynkId, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, string forespoergselsKode)
		{
			return Client.getInstance().hentDataAsynk(interfaceToken, ClientIdentifier, asynkId, ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, cpr,forespoergselsKode);
		}

		public string hentAsynkResultat(string interfaceToken, string ClientIdentifier, string asynkId, Int32 timeout)
		{
			return Client.getInstance().hentAsynkResultat(interfaceToken, ClientIdentifier, asynkId, timeout);
		}

		/// <summary>
		/// Unlike the two string-returning asynk calls, cancelling returns Client's Int32 code.
		/// </summary>
		public Int32 annullerAsynkData(string interfaceToken, string ClientIdentifier,string asynkId)
		{
			return Client.getInstance().annullerAsynkData(interfaceToken, ClientIdentifier, asynkId);			
		}

		/// <summary>
		/// Returns Int32, like the other command-style calls. kommandoKode is a command token that
		/// Client sends to the server or runs in the client itself.
		/// </summary>
		public Int32 udfoerKommando(string interfaceToken, string ClientIdentifier, String ydernr, String initialer,String egenlaegeydernr, String egenlaegeinitialer, String cpr, string kommandoKode)
		{
			return Client.getInstance().udfoerKommando(interfaceToken, ClientIdentifier, ydernr, initialer,egenlaegeydernr, egenlaegeinitialer, cpr,kommandoKode);			
		}

		#endregion

		// Client-sponsoring - Lease objektet er det lokale image af objektet den afspejler både Media og livstid for objektet
		// Skal ikke kaldes af brugerfladen eller andre da den bliver kaldt internt i .net
		public override object InitializeLifetimeService()
		{
			// The base call creates the default lease for this object; the cast to ILease gives
			// access to its timing properties.
			ILease lease = (ILease)base.InitializeLifetimeService();
			// Lease timings may only be changed while the lease is still in its Initial state;
			// setting them on an active lease throws a RemotingException.
			if (lease.CurrentState == LeaseState.Initial)
			{      
				// An initial lease time of zero makes the lease never expire, so the remoting
				// lease manager will not disconnect this object however long it sits idle.
				lease.InitialLeaseTime = TimeSpan.Zero; // KRÆves for at undgå timeout's på remoting
			}
			// The lease is returned whether or not it was changed.
			return lease;
		}
	}
}

/*
 * Applies edit expressions to an XML medical record. Expression reads the parts of one
 * specification element: an optional XPath Condition, an Operator name, a target XPath OperantT
 * and an optional source OperantS. ExpressionHandler is bound to one record. It evaluates the
 * condition, checks whether the target and source exist, and then adds, modifies, inserts, moves,
 * removes or replaces nodes in place. Any exception during processing is caught and written into
 * the record as an Error entry, so ProcessExpression returns normally even when an expression
 * fails.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace TorneNex.SymeLix
{
	internal class
	Expression
	{
		private	XElement			mySpecification							= null;


		public														Expression			(XElement theSpecification)
		{
			mySpecification													= theSpecification;
		}


		public	string				Condition
		{
			get
			{
				if (mySpecification.Element("Condition") != null)
					return mySpecification.Element("Condition").Value;
				else
					return null;
			}
		}

		public	string				Operator
		{
			// Throws when the element is missing. In the handler this happens inside Process, so
			// it ends as a recorded error.
			get																			{	return mySpecification.Element("Operator").Value;		}
		}

		/// <summary>
		/// Returns a new element on each read, so adding it to the record never takes nodes out of
		/// the specification. Plain text starting with '/' is wrapped as XPath and other plain text
		/// as Text, while nested markup yields a copy of its first child element. SourceExist tells
		/// these cases apart by name.
		/// </summary>
		public	XElement			OperantS
		{
			get
			{
				if		(mySpecification.Element("OperantS")							== null)
					return null;

				else if (mySpecification.Element("OperantS").Descendants().Count()		== 0)
					if		(mySpecification.Element("OperantS").Value.StartsWith("/"))
						return new XElement("XPath",	mySpecification.Element("OperantS").Value	);
					else
						return new XElement("Text",		mySpecification.Element("OperantS").Value	);

				else
					return new XElement(mySpecification.Element("OperantS").Descendants().First()	);
			}
		}

		public	string				OperantT
		{
			get																			{	return mySpecification.Element("OperantT").Value;		}
		}

		public	string[]			OperantTNames
		{
			get
			{
				// Reduces the target XPath to its plain step names, which CreateTargetParent and
				// SourceExist use. Example: /Record/Findings[@x='a']/Statement loses 'a' in the
				// first pass and [@x=] in the second, then loses its leading slash in Substring,
				// and splits into Record, Findings, Statement.
				string	aOperantTValue									= mySpecification	  .Element("OperantT")				.Value;

				aOperantTValue											= System.Text.RegularExpressions.Regex.Replace(aOperantTValue, "['][^]]*[']",	"");

				// Only brackets with no slash inside are dropped, so a predicate that holds a path
				// stays in the names.
				aOperantTValue											= System.Text.RegularExpressions.Regex.Replace(aOperantTValue, "[[][^/]*[]]",	"");
							  // Assumes the path begins with exactly one character to drop,
							  // normally the leading slash.
							  aOperantTValue							= aOperantTValue.Substring(1);

				return aOperantTValue.Split('/');
			}
		}


		public	XElement			Specification
		{
			get																			{	return mySpecification;									}
		}
	}


	internal class
	ExpressionHandler
	{
		private	XElement			myMedicalRecord							= null;
		private	Expression			myExpression							= null;

		/// <summary>
		/// When set, the evaluated state of each expression is written to the console before it is
		/// applied.
		/// </summary>
		private	bool				myTraceFlag								= false;


		public														ExpressionHandler	(XElement theMedicalRecord)
		{
			myMedicalRecord													= theMedicalRecord;
		}


		public	bool				Trace
		{
			get																			{	return myTraceFlag;										}
			set																			{	myTraceFlag												=				value;	}
		}


		public	void				ProcessExpression	(Expression theExpression)
		{
			// The handler keeps only the current expression and every property below reads it, so
			// one handler processes expressions one after another against the same record.
			myExpression													= theExpression;

			Process();
		}


		private	void				Process				()
		{
			if (myTraceFlag == true)	TraceExpressionStatus();

			try
			{
				// An operator name that matches none of these leaves the record unchanged and
				// records no error.
				if		(myExpression.Operator == "Add")			ProcessAdd();
				else if (myExpression.Operator == "ModifyText")		ProcessModifyText();

				else if (myExpression.Operator == "InsertAfter")	ProcessInsertAfter();
				else if (myExpression.Operator == "InsertBefore")	ProcessInsertBefore();
				else if (myExpression.Operator == "MoveAfter")		ProcessMoveAfter();
				else if (myExpression.Operator == "MoveBefore")		ProcessMoveBefore();

				else if (myExpression.Operator == "Remove")			ProcessRemove();
				else if (myExpression.Operator == "Replace")		ProcessReplace();
			}
			catch (Exception exc)
			{
				SetError(exc);
			}
		}

		private	void				ProcessAdd()
		{
			if (IsNotAbsurd == true)
			{
				// A missing target path is built first, so the XPath below then finds the newly
				// created innermost element and the source is added as its last child.
				if (TargetExist == false)		CreateTargetParent();

				((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																				   .First()
																				   .Add(myExpression.OperantS);
			}
		}

		private	void				ProcessModifyText()
		{
			if (IsNotAbsurd == true)
			{
				if (TargetExist == false)			throw new Exception("Process 'Modify Text' failed: target object (OperantT) does not exist");

				// When the XPath yields both attributes and elements, both branches run, each on
				// the first match of its kind. Setting an element's Value replaces all of its
				// content, child elements included, with the new text.
				if (TargetIsAttribute == true)		((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XAttribute>()
																												   .First()
																												   .Value			= ProcessModifyText(((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XAttribute>().First().Value, myExpression.OperantS.Value);

				if (TargetIsElement == true)		((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																												   .First()
																												   .Value				= ProcessModifyText(((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>().First().Value,  myExpression.OperantS.Value);
			}
		}

		private	string				ProcessModifyText	(string theTarget, string theSource)
		{
			// The source has the form |pattern|replacement|: the outer bars are trimmed and the
			// rest is split, so |mg|ml| gives pattern mg and replacement ml for Regex.Replace. An
			// empty replacement written as |mg|| trims to mg and leaves one part, so the indexing
			// fails and the failure is recorded.
			string[]	aTransformationStatements				= theSource.Trim ('|')
										 							   .Split('|');

			return
			System.Text.RegularExpressions.Regex.Replace(theTarget, aTransformationStatements[0], aTransformationStatements[1]);
		}

		private	void				ProcessInsertAfter()
		{
			if (IsNotAbsurd == true)
			{
				// Inserts only when the source is not known to exist (null or false), so an XPath
				// source or a Statement that is already present is not inserted twice.
				if (SourceExist != true)
				{
					if (TargetExist				== false)		throw new Exception("Process 'Insert After' failed: target element (OperantT) does not exist");

					((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																					   .First()
																					   .AddAfterSelf(myExpression.OperantS);
				}
			}
		}

		private	void				ProcessInsertBefore()
		{
			if (IsNotAbsurd == true)
			{
				if (SourceExist != true)
				{
					if (TargetExist				== false)		throw new Exception("Process 'Insert Before' failed: target element (OperantT) does not exist");

					((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																					   .First()
																					   .AddBeforeSelf(myExpression.OperantS);
				}
			}
		}

		private	void				ProcessMoveAfter()
		{
			if (IsNotAbsurd == true)
			{
				if (TargetExist == true && SourceExist == true)
				{
					// The source is located by evaluating its text as XPath; SourceExist has just
					// confirmed it selects something.
					XElement aTargetObject											= ((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantS.Value)).Cast<XElement>()
																												 .First();

					((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																					   .First()
																					   .AddAfterSelf(aTargetObject);

					// AddAfterSelf inserted a copy because the node still had a parent; removing
					// the original here completes the move.
					aTargetObject.Remove();
				}
			}
		}

		private	void				ProcessMoveBefore()
		{
			if (IsNotAbsurd == true)
			{
				if (TargetExist == true && SourceExist == true)
				{
					XElement aTargetObject											= ((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantS.Value)).Cast<XElement>()
																												 .First();

					((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																					   .First()
																					   .AddBeforeSelf(aTargetObject);

					// Same as in MoveAfter: the inserted node is a copy, so the original is
					// detached afterwards.
					aTargetObject.Remove();
				}
			}
		}

		private	void				ProcessRemove()
		{
			if (IsNotAbsurd == true)
			{
				if (TargetExist == true)
				{
					// Extensions.Remove detaches every match, not just the first, unlike Replace
					// and the insert operations.
					if (TargetIsAttribute == true)
					{
						((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XAttribute>()
																						   .Remove();
					}

					if (TargetIsElement == true)
					{
						((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																						   .Remove();
					}
				}
			}
		}

		private	void				ProcessReplace()
		{
			if (IsNotAbsurd == true)
			{
				// Only the first match is replaced, by a new copy of the source.
				if (TargetExist == true)
				{
					((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XElement>()
																					   .First()
																					   .ReplaceWith(myExpression.OperantS);
				}
			}
		}

		private	void				CreateTargetParent	()
		{
			// Walks OperantTNames from the record downward and creates each missing child, so the
			// names A, B ensure that record/A/B exists. If an existing child's first element holds
			// just '-', that element is removed before descending.
			XElement												aTargetParent			= myMedicalRecord;

			for (int ii=0; ii<myExpression.OperantTNames.Length; ii++)
			{
				if		(ExistsPlaceMarkerNone(aTargetParent, ii) == true)
					aTargetParent.Element(myExpression.OperantTNames[ii])
							     .Elements()
							     .First()
							     .Remove();

				if		(aTargetParent.Element(myExpression.OperantTNames[ii]) == null)
					aTargetParent.Add(new XElement(myExpression.OperantTNames[ii]));

				aTargetParent					= aTargetParent.Element(myExpression.OperantTNames[ii]);
			}
		}

		private	bool				ExistsPlaceMarkerNone(XElement aTargetParent, int ii)
		{
			// Only the first child named at each level, and only its first child element, are
			// checked for the '-' value.
			if (aTargetParent.Element(myExpression.OperantTNames[ii])									== null)	return false;
			if (aTargetParent.Element(myExpression.OperantTNames[ii]).Elements().Any()					== false)	return false;
			if (aTargetParent.Element(myExpression.OperantTNames[ii]).Elements().First().Value			== null)	return false;
			if (aTargetParent.Element(myExpression.OperantTNames[ii]).Elements().First().Value			!= "-")		return false;

			return true;
		}


		private	bool				IsNotAbsurd
		{
			get
			{
				// With no condition, the expression always applies. A boolean XPath result is used
				// as is, and a node-set counts as true when it selects anything. The condition may
				// be evaluated twice here.
				if (myExpression.Condition														== null)
					return																			true;

				if (myMedicalRecord.XPathEvaluate(myExpression.Condition) is bool)
					return (bool)	myMedicalRecord.XPathEvaluate(myExpression.Condition) == true;

				if (((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.Condition)).Cast<XObject>()
																						 .Any())
					return																			true;

				return																				false;
			}
		}

		private	bool?				SourceExist
		{
			get
			{
				// Three-valued: null when the source cannot be checked, otherwise true or false.
				// XPath sources are looked up in the record. Statement sources are checked only
				// when the target path also ends in Statement.
				if (myExpression.OperantS														== null)
						return																		null;

				if (myExpression.OperantS.Name.LocalName										== "XPath")
						return																		myMedicalRecord.XPathSelectElement(myExpression.OperantS.Value) == null ? false : true;

				if (myExpression.OperantS.Name.LocalName										!= "Statement")
						return																		null;

				if (myExpression.OperantTNames[myExpression.OperantTNames.Length-1]				!= "Statement")
						return																		null;

				// Looks at the first descendant named by the second-to-last target name, for
				// example Findings in .../Findings/Statement, and reports whether it already has a
				// Statement with the same text. First throws if no such descendant exists.
				return																				(myMedicalRecord.Descendants(myExpression.OperantTNames[myExpression.OperantTNames.Length-2])
																											.First()
																											.Elements("Statement")
																											.Where(delegate (XElement aStatement) {return aStatement.Value == myExpression.OperantS.Value;})
																											.Any() == true ? true : false);
			}
		}

		private	bool				TargetExist
		{
			// Attributes and elements both count, so an attribute match also makes the target
			// exist.
			get																			{	return	((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).Cast<XObject>()
																														   .Any().Equals(true);		}
		}

		private	bool				TargetIsAttribute
		{
			get																			{	return	((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).OfType<XAttribute>()
																														   .Any().Equals(true);		}
		}

		private	bool				TargetIsElement
		{
			get																			{	return	((IEnumerable)myMedicalRecord.XPathEvaluate(myExpression.OperantT)).OfType<XElement>()
																														   .Any().Equals(true);		}
		}


		private	void				TraceExpressionStatus()
		{
			Console.WriteLine("");
			Console.WriteLine("");

			Console.WriteLine("Condition >|{0}|< -> {1}, {2} expression",
							  myExpression.Condition,
							  IsNotAbsurd.ToString(),
							  IsNotAbsurd == true ? "process" : "skip"
							 );
			Console.WriteLine("Operator  >|{0}|<",						myExpression.Operator);

			Console.WriteLine("OperatorT >|{0}|< -> {1}",				myExpression.OperantT,
																		TargetExist == true ? "Target exists" : "Target is missing"
							 );
			Console.WriteLine("- is Attribute  -> {0}",					TargetIsAttribute.ToString() );
			Console.WriteLine("- is Element    -> {0}",					TargetIsElement.ToString()   );
			Console.WriteLine("- Names         -> {0}",					TraceTargetNames() );

			// A null SourceExist prints as 'Source is given'.
			if (myExpression.OperantS != null)
			Console.WriteLine("OperatorS '{0}' -> {1}",				myExpression.OperantS.ToString().Replace(Environment.NewLine, @"\r\n"),
																		!SourceExist.HasValue ? "Source is given" : SourceExist == true ? "Source exists" : "Source is missing"
							 );
		}

		private	string				TraceTargetNames()
		{
			string	aTargetNames = "";

			foreach (string aTargetName in myExpression.OperantTNames)
			{
				aTargetNames											= aTargetNames + " >" + aTargetName;
			}

			// Each name is preceded by ' >', so Substring(2) drops the first separator: names A, B
			// give A >B.
			return aTargetNames.Substring(2);
		}


		private	void				SetError			(Exception theException)
		{
			// Errors is created as the record's first child on the first failure. It collects one
			// Error per failed expression, each holding the message and the failing specification.
			if (myMedicalRecord.Element("Errors")														== null)	myMedicalRecord.AddFirst(new XElement("Errors"));
					myMedicalRecord.Element("Errors")		.Add(new XElement("Error",	GetExceptionMessage(theException),
																					    myExpression.Specification));
		}

		private	XElement			GetExceptionMessage	(Exception theException)
		{
			XElement	aMessage			= new XElement("Message",
														  new XAttribute("Title", "Expression Handler Exception")
													  );
			// One Statement per line of the exception text; ToString includes inner exceptions and
			// the stack trace.
			foreach (string aRow in
					 theException.ToString().Split(new string[] {Environment.NewLine}, StringSplitOptions.None))
			{
				aMessage.Add(new XElement("Statement",			aRow));
			}

			return aMessage;
		}
	}
}

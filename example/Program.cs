using System;
using Nature.DAL;
using Nature.Model;

// Makes the database named by the Nature connection in App.config, adds two subjects and prints
// the subjects read back from it.
class Program
{
    static int Main()
    {
        if (!DBUpdater.UpgradeDatabase())
        {
            Console.WriteLine("The database could not be made.");
            return 1;
        }
        SUBJECTService.AddSubject(new SUBJECT { Name = "Mathematics", Description = "Numbers and shapes" });
        SUBJECTService.AddSubject(new SUBJECT { Name = "Physics", Description = "Matter and motion" });
        foreach (SUBJECT subject in SUBJECTService.GetAllSubjects())
        {
            Console.WriteLine(subject.SubjectID + " " + subject.Name + ": " + subject.Description);
        }
        return 0;
    }
}

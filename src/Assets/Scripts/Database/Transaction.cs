/*
 * Starts a Database transaction on construction; Commit or Abort ends it once, and disposing
 * aborts unless already ended.
 */
using System;

public class Transaction : IDisposable
{
  bool complete = false;
  public Transaction()
  {
    Database.StartTransaction();
  }

  public void Commit()
  {
    if (complete) return;
    Database.CommitTransaction();
    complete = true;
  }

  public void Abort()
  {
    if (complete) return;
    Database.AbortTransaction();
    complete = true;
  }

  public void Dispose()
  {
    Abort();
  }
}
